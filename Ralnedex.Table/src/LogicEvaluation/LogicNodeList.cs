using System.Collections;
using Ralnedex.InterOp.Common;
using Ralnedex.LogicEvaluation;

namespace Ralnedex.LogicEvaluation
{
	/// <summary>
	/// A collection of LogicNode objects
	/// </summary>
	public class LogicNodeList : System.Collections.CollectionBase
	{
		// Deep Copy Constructor
		public LogicNodeList(LogicNodeList other)
		{
			// Each node is copied through LogicNode's copy constructor, which repeats this for
			// deeper levels.
			Clear();
			LogicNode copyNode;
			foreach (LogicNode node in other)
			{
				copyNode = new LogicNode(node);
				Add(copyNode);
			}
		}

		public LogicNodeList()
		{
		}
		/// <summary>
		/// Add a node to the list
		/// </summary>
		/// <param name="item">Node to add to the list</param>
		public void Add(LogicNode item)
		{
			// Neither parent nor order is set here. LogicNode.Add maintains both.
			InnerList.Add(item);
		}

		
		/// <summary>
		/// Allows us to address items within this list by index
		/// </summary>
		public LogicNode this[int index]
		{
			get { return (LogicNode)InnerList[index]; }
			set { InnerList[index] = value; }
		}
	}
}
