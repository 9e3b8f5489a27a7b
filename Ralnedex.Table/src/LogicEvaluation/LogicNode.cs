using System;
using System.IO;
using System.Collections;
using Ralnedex.InterOp.Common;

using Ralnedex.LogicEvaluation;
using System.Text.RegularExpressions;

namespace Ralnedex.LogicEvaluation
{
	/// <summary>
	/// Summary description for LogicNode.
	/// </summary>
	[ExcludeFromObfuscation]
	public class LogicNode
	{
		#region Private Method Data
		#region Character & Symbols defs
		/// <summary>
		/// These characters form the text grammar. A branch is "[ child OP child ]", a leaf is
		/// "("key" op value )", and a leading '!' inverts either one.
		/// </summary>
		private const char spaceChar = ' ';
		private const char openBranchChar = '[';
		private const char closeBranchChar = ']';
		private const char openLeafChar = '(';
		private const char closeLeafChar = ')';
		private const char quoteChar = '"';
		public const char notChar = '!';
		#endregion // Character & Symbols defs
		private bool evaluated = false;
		private LogicNodeList nodeList = new LogicNodeList();
		private LogicNode parent = null;

		#region Actions
		/// <summary>
		/// Types of operands in an expression
		/// </summary>
		/// <param name="AND">
		/// Evaluate to true if all subnodes are true
		/// </param>
		/// <param name="OR">
		/// Evaluate to true if at least one subnode is true
		/// </param>
		/// <param name="NOR">
		/// Evaluate to true if all subnodes are false
		/// </param>
		/// <param name="XOR">
		/// Evaluate to true if exactly one subnode is true, otherwise false
		/// </param>
		/// <param name="NAND">
		/// Evaluate to true if at least one subnode is false
		/// </param>
		#region LogicAction
		public enum LogicAction { AND, OR, NOR, XOR, NAND };
		private LogicAction action = LogicAction.AND;
		/// <summary>
		/// Must stay in the same order as LogicAction, because the symbol is looked up by
		/// (int)action.
		/// </summary>
		private static string[] actionSymbols = new string[] { "AND", "OR", "NOR", "XOR", "NAND" };
		public static string[] ActionSymbols { get { return actionSymbols; } }
		#endregion // LogicAction
		#endregion // Actions
		#region Comparisons
		/// <summary>
		/// Types of comparisons to do
		/// </summary>
		#region LogicComparison
		public enum LogicComparison
		{
			LessThan,       // Comparison of two numbers
			GreaterThan,    // Comparison of two numbers
			Equal,          // Only valid for equality testing a string or number
			NotEqual,       // Not equal to string or number
			GreaterAndEqual,// Comparison and equality of two numbers
			LessAndEqual,	// Comparison and equality of two numbers
			Contains,		// CaseSensitive Comparison of Strings
			Lacks,			// CaseSensitive Comparison of Strings
		};
		private LogicComparison comparison = LogicComparison.Equal;
		#endregion // LogicComparison
		/// <summary>
		/// Must stay in the same order as LogicComparison, because Text and ComparisonSymbol index
		/// this array by (int)comparison.
		/// </summary>
		private static string[] comparisonSymbols = new string[]
													{"<",">","=","!=",">=","<=","has","lacks"};
		private static string[] comparisonSymbolsText = new string[]
													{"=","!=","has","lacks"};
		private static string[] comparisonSymbolsNumber = new string[]
													{"<",">","=","!=",">=","<="};
		public static string IndexKey = "@index";
		#endregion	// Comparisons

		#region compare values
		/// <summary>
		/// These sample values are used only for their GetType() in processSingleValue.
		/// </summary>
		private static sbyte systemSByte = 0;
		private static short systemInt16 = 0;
		private static int systemInt32 = 0;
		private static long systemInt64 = 0;
		private static byte systemByte = 0;
		private static UInt16 systemUInt16 = 0;
		private static UInt32 systemUInt32 = 0;
		private static UInt64 systemUInt64 = 0;
		private static float systemSingle = 0;
		private static double systemDouble = 0;
		private static string systemString = "a";
		private static DateTime systemDateTime = DateTime.MinValue;
		#endregion

		private string key = "";
		private object comparisonValue;
		/// <summary>
		/// Accepts forms such as "-2.5", ".5" and "12". Because plain integers already match here,
		/// they are converted by Convert.ToSingle.
		/// </summary>
		private static Regex floatRegex = new Regex( @"^[\+\-]?\d*\.?[Ee]?[\+\-]?\d*$",
													 RegexOptions.Compiled );	// Compile for faster execution

		private static Regex intRegex = new Regex(@"^[\+\-]?\d+$",
													 RegexOptions.Compiled);	// Compile for faster execution

		/// <summary>
		/// Numeric form of comparisonValue used by the ordering comparisons. It is 0 whenever the
		/// value is blank or not numeric.
		/// </summary>
		private float comparisonValueFloat;
		private string complexCompare = "";
		private bool lastResult;
		/// <summary>
		/// Index of this node in its parent's nodeList, kept current by CalculateOrder.
		/// </summary>
		private int order = 0;		// For deleting - which number element of parent I am
		private bool invertResult;  // logical not of the entire statement

		private UIUtils.TreeControl.Node treeNode = new UIUtils.TreeControl.Node();
		private string name = "";
		#endregion // Private Method Data

		#region Constructor(s)
		public LogicNode()
		{
			// Lets a display node be mapped back to its LogicNode.
			treeNode.Tag = this;
		}
		/// <summary>
		/// Copy construct
		/// </summary>
		/// <param name="other">The object to copy</param>
		public LogicNode(LogicNode other)
		{
			// Copy constructor
			action = other.action;
			key = other.key;
			comparison = other.comparison;
			comparisonValue = other.comparisonValue;
			comparisonValueFloat = other.comparisonValueFloat;
			evaluated  = other.evaluated;
			invertResult= other.invertResult;
			name = other.name;
			order= other.order;
			// Subnodes are copied deeply and re-parented to the copy. The copy's own parent stays
			// null, so it is a root until it is added somewhere.
			nodeList = new LogicNodeList(other.nodeList);
			foreach(LogicNode node in nodeList)
			{
				node.parent = this;
			}
		}
		#endregion // Constructor(s)

		#region NodeList
		/// <summary>
		/// The sublevels of this node
		/// </summary>
		public LogicNodeList NodeList { get { return nodeList; } }
		/// <summary>
		/// Add an item at the end of the list
		/// </summary>
		/// <param name="item">The node to add</param>
		public bool Add(LogicNode item)
		{
			// The parent is set before the node is appended, and order is recomputed, so Order
			// equals the list index.
			item.parent = this; // Make me the parent of this subnode
			nodeList.Add(item);
			CalculateOrder();
			return true;
		}
		/// <summary>
		/// Whether we have any sublevels
		/// </summary>
		public bool HasSubNodes { get { return nodeList.Count > 0; } }

		public LogicAction Action 
		{
			get { return action; }
			set { action = value; }
		}
		public string ActionSymbol 
		{ 
			get { return actionSymbols[(int)action]; }
			set
			{
				int i = 0;
				// Needs an exact, case-sensitive match. An unknown symbol leaves action unchanged.
				foreach(string symbol in actionSymbols)
				{
					if (symbol.Equals(value))
					{
						action = (LogicAction)i;
						break;
					}
					i++;
				}
			}
		}
		/// <summary>
		/// Call this with the items.  Subnodes are evaluated recursively and
		/// combined according to the action of this node.
		/// </summary>
		/// <param name="item">A collection of items to evaluate</param>
		/// <returns>The Comparison of this node</returns>
		public bool Result(Hashtable item)
		{
			// A branch combines its subnodes and a leaf compares a single value. Inversion is
			// applied afterwards, so "!" flips a whole group's result.
			if (HasSubNodes)
			{
				lastResult = processCollectiveSubNodes(item);
			}
			else
			{
				lastResult = processTerminalNode(item);
			}
			evaluated = true;
			if (invertResult)
				lastResult = !lastResult;
			return lastResult;
		}
		/// <summary>
		/// Helper routine for testing Result of values
		/// </summary>
		/// <param name="values">The test data</param>
		/// <returns>Result of equality test</returns>
		private bool processTerminalNode(Hashtable values)
		{
			// Special case test for the columns
			if (values[key] is ArrayList)
			{
				// An ArrayList value passes if any element passes when the key contains "<any
				// column>", otherwise only if every element passes. An empty list gives false for
				// any-column and true otherwise.
				bool findInAnyColumn = (key.IndexOf("<any column>") >= 0);
				ArrayList allTestValues = values[key] as ArrayList;
				bool returnValue = false;
				foreach(object testValue in allTestValues)
				{
					returnValue = processSingleValue(testValue);
					if (findInAnyColumn && returnValue)
						return true;
					if (!findInAnyColumn && !returnValue)
						return false;
				}
				if (findInAnyColumn)
					return false;
				return true;
			}

			// Individual test
			return processSingleValue(values[key]);
		}
		/// <summary>
		/// Determines whether a test result is TRUE based upon the comparison descriptor
		/// </summary>
		/// <param name="testValue">Value to test against comparison descriptor</param>
		/// <returns>True if the test value succeeds in the test </returns>
		private bool processSingleValue(object testValue)
		{
			// Numeric Managed values
			bool stringTest = false;
			bool isDateTime = false;
			if (comparison == LogicComparison.Contains)
				stringTest = true;
			// For non-string values the 'as' cast sets testString to null.
			string testString = " "; // Initialize this in case comparing to alpha np field
			if (testValue != null)
				testString = testValue as string; 
			float numericValue = 0;
			DateTime timeValue = DateTime.Now;
			try
			{
				// A null testValue throws here and lands in the catch, so null values take the
				// string path. Integer types become float, so large values lose precision:
				// 16777217 becomes 16777216.
				Type dataType = testValue.GetType();
				if (testValue == null)
					numericValue = 0;
				else if (dataType.Equals(systemSByte.GetType()) ||
						 dataType.Equals(systemInt16.GetType()) ||
						 dataType.Equals(systemInt32.GetType()) ||
						 dataType.Equals(systemInt64.GetType()) ||

						 dataType.Equals(systemByte.GetType()) ||
						 dataType.Equals(systemUInt16.GetType()) ||
						 dataType.Equals(systemUInt32.GetType()) ||
						 dataType.Equals(systemUInt64.GetType()))
					numericValue = (float)Convert.ChangeType(testValue, typeof(float));
				else if (dataType.Equals(systemSingle.GetType()) ||
						 dataType.Equals(systemDouble.GetType()))
					numericValue = Convert.ToSingle(testValue);
				else if (dataType.Equals(systemString.GetType()))
					stringTest = true;
				else if (dataType.Equals(systemDateTime.GetType()))
				{
					timeValue = (DateTime)testValue;
					isDateTime = true;
				}
				else
					numericValue = (float)testValue;
			}
			catch(Exception ex)
			{
				// Any conversion failure falls back to string comparison.
				ex.HelpLink = ex.HelpLink;
				stringTest = true;
			}
			#region Stringy
			// Equal and NotEqual use object.Equals, so the type matters as well as the text.
			// Operators other than the four below fall through to false.
			if (stringTest)
			{
				if (comparison == LogicComparison.Equal)
				{
					if (comparisonValue == null && testValue == null)
						return true;
					if (comparisonValue == null)
						return false;
					if (testValue == null)
						return false;
					if (comparisonValue.Equals(testValue))
						return true;
					return false;
				}
				else if (comparison == LogicComparison.NotEqual)
				{
					if (comparisonValue == null && testValue == null)
						return false;
					if (comparisonValue == null)
						return true;
					if (testValue == null)
						return true;
					if (comparisonValue.Equals(testValue))
						return false;
					return true;
				}
				else if (comparison == LogicComparison.Contains)
				{
					if (comparisonValue == null && testValue == null)
						return true;
					if (comparisonValue == null)
						return false;
					if (testValue == null)
						return false;
					if (testString == null)
						return false;
					// String.IndexOf(string) is case-sensitive and uses the current culture.
					if (testString.IndexOf(comparisonValue as string) >= 0)
						return true;
					return false;
				}
				else if (comparison == LogicComparison.Lacks)
				{
					if (comparisonValue == null && testValue == null)
						return false;
					if (comparisonValue == null)
						return true;
					if (testValue == null)
						return true;
					if (testString.IndexOf(comparisonValue as string) >= 0)
						return false;
					return true;
				}
			}
			#endregion // Stringy

			else // numeric or datetime
			{
				if (isDateTime)
				{
					// The comparison value is parsed with the current culture on every call. Equal
					// and NotEqual compare only the date part, but the orderings use the full
					// timestamp: 10:00 on the day of a midnight comparison value is Equal and also
					// GreaterThan.
					DateTime comparisonTime;
					if (!DateTime.TryParse(comparisonValue as string, out comparisonTime))
						return false;
					switch (comparison)
					{
						case LogicComparison.Equal:
							return comparisonTime.Date == timeValue.Date;
						case LogicComparison.NotEqual:
							return comparisonTime.Date != timeValue.Date;
						case LogicComparison.LessThan:
							return comparisonTime > timeValue;
						case LogicComparison.GreaterThan:
							return comparisonTime < timeValue;
						case LogicComparison.LessAndEqual:
							return comparisonTime >= timeValue;
						case LogicComparison.GreaterAndEqual:
							return comparisonTime <= timeValue;
					}
				}
				else
				{
					switch (comparison)
					{
						case LogicComparison.Equal:
							// Only Equal honours the comma-list form handled by IsEqual. NotEqual
							// compares against comparisonValueFloat alone.
							return IsEqual(numericValue);
						case LogicComparison.NotEqual:
							return !numericValue.Equals(comparisonValueFloat);
						case LogicComparison.LessThan:
							return numericValue < comparisonValueFloat;
						case LogicComparison.GreaterThan:
							return numericValue > comparisonValueFloat;
						case LogicComparison.LessAndEqual:
							return numericValue <= comparisonValueFloat;
						case LogicComparison.GreaterAndEqual:
							return numericValue >= comparisonValueFloat;
					}
				}
			}
			// Reached by Lacks on numeric or date values, or by an ordering operator on the string
			// path.
			return false;
		}
		/// <summary>
		/// Helper routine for processing collective nodes' results
		/// </summary>
		/// <param name="values">The data to test for result of testing</param>
		/// <returns>Result of the logical operator testing result of collective conditions</returns>
		private bool processCollectiveSubNodes(Hashtable values)
		{
			// AND and OR stop at the first deciding subnode, so later subnodes keep their previous
			// LastResult. XOR evaluates every subnode and is true when some but not all are true:
			// with three subnodes, two true gives true.
			switch (action)
			{
				case LogicAction.AND:
					foreach (LogicNode item in nodeList)
						if (!item.Result(values))
							return false;
					return true;
				case LogicAction.NAND:
					lastResult = true;
					foreach (LogicNode item in nodeList)
						if (!item.Result(values))
							return true;
					return false;
				case LogicAction.OR:
					foreach (LogicNode item in nodeList)
						if (item.Result(values))
							return true;
					return false;
				case LogicAction.NOR:
					foreach (LogicNode item in nodeList)
						if (item.Result(values))
							return false;
					return true;
				case LogicAction.XOR:
					bool none = true;
					bool all = true;
					foreach (LogicNode item in nodeList)
					{
						if (item.Result(values))
							none = false;
						else
							all = false;
					}
					if (all || none)
						return false;
					return true;
				default:
					return false;
			}
		}// proccessCollectiveSubNodes
		#endregion	// NodeList

		#region Key & Comparison
		/// <summary>
		/// The Column Header text that this node refers to in the give table item
		/// </summary>
		public string Key
		{
			get { return key; }
			set	{ key = value; }
		}
		/// <summary>
		/// How the value of the cell should be compared to the specified value
		/// </summary>
		public LogicComparison Comparison
		{
			get { return comparison; }
			set { comparison = value; }
		}
		public string ComparisonSymbol 
		{ 
			get { return comparisonSymbols[(int)comparison]; }
			set
			{
				int i = 0;
				// The symbols are distinct, so at most one matches. An unknown symbol leaves
				// comparison unchanged.
				foreach(string symbol in comparisonSymbols)
				{
					if (symbol.Equals(value))
					{
						comparison = (LogicComparison)i;
					}
					i++;
				}
			}
		}
		public static string[] ComparisonSymbols { get { return comparisonSymbols; } }
		public static string[] ComparisonSymbolsText { get { return comparisonSymbolsText; } }
		public static string[] ComparisonSymbolsNumber { get { return comparisonSymbolsNumber; } }
		/// <summary>
		/// Special test for individual bits within an int/uint type of value
		/// </summary>
		/// <param name="value">The data item to test against</param>
		/// <returns>Whether this node was true or false</returns>
		public bool IsEqual(float value)
		{
			// Optimize for common case where only a straight number was associated
			if (comparisonValue is string)
			{
				string compString = comparisonValue as string;
				if (compString.Length == 0)
					return false;

				// Normal comparison - test string first
				if (compString[0] != ',')
				{
					float compFloat;
					if (float.TryParse(compString, out compFloat) && value == compFloat)
						return true;
					return false;
				}
				// Bit comparison ",1,32,"
				string testString = "," + ((int)value).ToString() + ",";
				int pos = compString.IndexOf(testString);
				if (pos > -1)
					return true;
			}
			else if (comparisonValue != null)
				return value == comparisonValueFloat;
			return false;
		}
		/// <summary>
		/// The value that this node compares against - could be
		/// of type string, int, float, DateTime
		/// </summary>
		public object ComparisonValue 
		{
			get
			{
				return comparisonValue;
			}
			// Stored as given. A null value throws in ToString, which is caught and sets
			// comparisonValueFloat to 0.
			set
			{   comparisonValue = value; 
				if (value is string)
					complexCompare = value as string;
				try
				{
					if (comparisonValue is string && (comparisonValue as string).Trim().Length < 1)
						comparisonValueFloat = 0;
					else if (floatRegex.Match(comparisonValue.ToString().Trim()).Success)
						comparisonValueFloat = Convert.ToSingle(comparisonValue);
					else if (intRegex.Match(comparisonValue.ToString().Trim()).Success)
						comparisonValueFloat = Convert.ToInt32(comparisonValue);
					else
						comparisonValueFloat = 0;
				}
				catch(Exception ex)
				{
					ex.HelpLink = ex.HelpLink;
					comparisonValueFloat = 0;
				}
			}
		}
		#endregion Key & Comparison

		#region Text -- Evaluatable Text for Node
		/// <summary>
		/// The text that describes the whole condition including subnodes
		/// </summary>
		public string Text
		{
			get
			{
				// Example: "[ ("Age" > 30 ) OR ("Name" has x ) ]". Keys are quoted so they may
				// contain spaces. Values are written unquoted, and only when they are strings.
				string nodeText = "";
				if (HasSubNodes)
				{
					nodeText = "" + openBranchChar + spaceChar;
					if (invertResult)
						nodeText = "" + notChar + openBranchChar + spaceChar;
					bool firstpass = false;
					foreach (LogicNode item in nodeList)
					{
						if (firstpass)
							nodeText += spaceChar + actionSymbols[(int)action] + spaceChar;
						nodeText += item.Text;
						firstpass = true;
					}
					nodeText += "" + spaceChar + closeBranchChar;
					return nodeText;
				}
				else
				{
					// An empty root writes " " or "!", which the parser reads back as a tree with
					// no subnodes.
					if (Root)
					{
						if (invertResult)
							return "" + notChar;
						return "" + spaceChar;
					}

					if (invertResult)
						nodeText = "" + notChar + openLeafChar;
					else
						nodeText = "" + openLeafChar;
					nodeText += "" + quoteChar + key + quoteChar +
						spaceChar + comparisonSymbols[(int)comparison] + spaceChar +
						(comparisonValue as string) + spaceChar + closeLeafChar;
				}
				return nodeText;
			}
			set
			{
				// Subnodes are cleared before parsing. A parse error is swallowed, leaving
				// whatever was built up to that point.
				nodeList.Clear();
				invertResult = false;
				action = LogicAction.AND;
				try
				{
					AddBranch(this, value.Trim());
				}
				catch 
				{

				}
			}
		}
		#endregion // Text

		#region AddBranch
		/// <summary>
		/// Add the branch to the current node
		/// </summary>
		/// <param name="curNode">Who to add to</param>
		/// <param name="branchText">Text within the brackets</param>
		private void AddBranch(LogicNode curNode, string branchText)
		{
			if (branchText == null || branchText.Length == 0)
				return;

			// Strips "![" ... "]" or "[" ... "]". Text shorter than 3 characters after '!' leaves
			// an empty body.
			if (branchText[0] == notChar)
			{
				curNode.InvertResult = true;
				if (branchText.Length < 3)
					branchText = "";
				else
					branchText = branchText.Substring(2, branchText.Length - 3).Trim();
			}
			else
			{
				branchText = branchText.Substring(1, branchText.Length - 2).Trim();
			}
			char test;
			bool inQuote = false;
			for (int i = 0; i < branchText.Length; i++)
			{
				test = branchText[i];
				if (test == quoteChar)
					inQuote = !inQuote;
				// Quoted text is skipped so brackets and keywords inside keys are ignored. A '!'
				// is skipped here and picked up again when the following '(' is handled.
				if (inQuote || test == spaceChar || test == notChar)
					continue;

				if (test == openBranchChar)
				{
					// This logic handles nested open and closed brackets
					// when they happen within a single expression
					int openCount = 1;
					int branchStart = i;
					if (i > 0 && branchText[i-1] == notChar)
						branchStart--;
					// Counts nested brackets to find the ']' that closes this branch. Setting i to
					// j + 1, plus the loop increment, also skips the character after ']', which
					// Text always writes as a space.
					for (int j = i+1; j < branchText.Length; j++)
					{
						char nextTest = branchText[j];
						if (nextTest == openBranchChar)
							openCount++;
						else if (nextTest == closeBranchChar)
						{
							openCount--;
							if (openCount == 0)
							{
								LogicNode newNode = new LogicNode();
								curNode.Add(newNode);
								AddBranch(newNode, branchText.Substring(branchStart, j - branchStart + 1));
								i = j + 1;
								break;
							}
						}
					}
					continue;
				}
				if (test == openLeafChar)
				{
					if (i > 0)
					{
						// Steps back to include the '!' so the leaf parser sees the inversion.
						if (branchText[i-1] == notChar)
							i--;
					}
					int endTestPos = branchText.IndexOf(closeLeafChar, i);
					bool parenInQuote = false;
					// The first ')' outside quotes ends the leaf, so a ')' inside a quoted key
					// does not.
					for (int j = i; j < branchText.Length; j++)
					{
						char nextTest = branchText[j];
						if (nextTest == quoteChar)
							parenInQuote = !parenInQuote;
						if (!parenInQuote && nextTest == closeLeafChar)
						{
							endTestPos = j;
							break;
						}
					}
					string leafText = branchText.Substring(i, endTestPos - i + 1).Trim();
					Add(curNode, leafText);
					// As with branches, the character after ')' is skipped. Text writes a space
					// there.
					i = endTestPos + 1;
					continue;
				}
				foreach (string actionSymbol in actionSymbols)
				{
					// Matches a keyword only at position i. The last keyword seen sets the action
					// for the whole group, so "[ a AND b OR c ]" becomes one OR group of three.
					if (branchText.IndexOf(actionSymbol, i, actionSymbol.Length) == i)
					{
						curNode.ActionSymbol = actionSymbol; // Set the current action
						i += actionSymbol.Length;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Parses "(key op value )" or "!(...)" into a new leaf under parent. Tokens are split on
		/// spaces outside quotes, and quotes around a token are dropped: "Unit Price" &gt;= 10
		/// gives "Unit Price", "&gt;=", "10".
		/// </summary>
		private void Add(LogicNode parent, string leafText)
		{
			LogicNode newNode = new LogicNode();
			// for each leaf create a new node
			if (leafText[0] == notChar)
			{
				newNode.InvertResult = true;
				leafText = leafText.Substring(2, leafText.Length - 3).Trim();
			}
			else
			{
				leafText = leafText.Substring(1, leafText.Length - 2).Trim();
			}
			char test;
			bool inQuote = false;

			// Use array size 3 because we only want 3 tokens, but could get more
			string[] pieces = new string[3];
			int tokenCount = 0;

			// i is the position of the current character being scanned
			// tokenStart inidicates the position of the beginning of the current
			// token in the form of "Key" ==  "Value"
			int tokenStart = 0;
			int i;

			for (i = 0; i < leafText.Length; i++)
			{
				test = leafText[i];
				if (test == quoteChar)
					inQuote = !inQuote;
				else if (!inQuote && test == spaceChar && tokenCount < 2) // Found an evaluation token
				{
					if (leafText[tokenStart] == quoteChar)
						pieces[tokenCount++] = leafText.Substring(tokenStart+1, i-tokenStart-2);
					else
						pieces[tokenCount++] = leafText.Substring(tokenStart, i-tokenStart);
					tokenStart = i+1;
				}
			}
			// The next line handles the final piece after the index of the last space
			pieces[tokenCount] = leafText.Substring(tokenStart);

			// Now we tease out the comparison operator and set it
			int test2;
			// Only checks that some operator text occurs anywhere in the leaf, even inside the
			// key. The operator actually used is the second token. If none occurs, the leaf keeps
			// an empty key and Equal.
			foreach(string comparisonSymbol in ComparisonSymbols)
			{
				test2 = leafText.IndexOf(comparisonSymbol);

				if (test2 >= 0)
				{
					newNode.ComparisonSymbol = pieces[1];
					newNode.ComparisonValue = pieces[2].Trim();
					newNode.Key = pieces[0].Trim();
					break;
				}
			}
			parent.Add(newNode);
		}
		#endregion // AddBranch

		#region NodeText
		/// <summary>
		/// Text seen in window displaying logic nodes
		/// </summary>
		public string NodeText
		{
			get
			{
				string nodeText = name;
				// A root with no subnodes still counts as a Branch. The action is shown only when
				// there are at least two subnodes.
				if (Branch)
				{
					if (invertResult)
						nodeText= "" + '!' + name;
					if (Count > 1)
						nodeText += spaceChar + ActionSymbol;
				}
				else if (Leaf)
					nodeText = Text;
				return nodeText;
			}
		}
		/// <summary>
		/// Removes all subnodes from the tree
		/// </summary>
		/// <returns>True if any nodes were removed</returns>
		public bool Clear()
		{
			nodeList.Clear();
			return true;
		}
		#endregion // NodeText
		
		#region Results
		public bool FilterActive()
		{
			// Only the presence of subnodes matters, not their content.
			if (nodeList.Count < 1)
				return false;
			return true;
		}

		/// <summary>
		/// Access to the evaluated state of this object
		/// </summary>
		public bool LastResult
		{
			get { return lastResult; }
		}

		/// <summary>
		/// Whether this node has had its value calculated yet
		/// </summary>
		public bool HasBeenEvaluated
		{
			get { return evaluated; }
			set 
			{ 
				evaluated = value; 
				// Resets direct subnodes only, not deeper levels.
				foreach (LogicNode node in nodeList)
					node.evaluated = value;
			}
		}
		#endregion // Results

		#region Hierarchy
		/// <summary>
		/// Get's the parent of this node
		/// </summary>
		public LogicNode ParentNode
		{
			get { return parent; }
		}
		/// <summary>
		/// Whether this is a sub node or top level node
		/// </summary>
		public bool HasParent
		{
			get { if (parent == null) return false; return true; }
		}

		/// <summary>
		/// Gets the corresponding version of this object in 
		/// the object tree
		/// </summary>
		public UIUtils.TreeControl.Node TreeNode
		{
			get
			{
				// The display text is refreshed on every access, so edits appear the next time
				// TreeNode is read.
				treeNode.Text = NodeText;
				return treeNode;
			}
			set
			{
				treeNode = value;
			}
		}
		/// <summary>
		/// How many subnodes will they be contributing?
		/// </summary>
		public int Count
		{
			get { return nodeList.Count; }
		}

		/// <summary>
		/// Name of this node as specified in the object tree
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		
		/// <summary>
		/// Remove this node and its children from the tree
		/// </summary>
		/// <returns>True if anything was removed</returns>
		public bool Delete()
		{
			// The root cannot be deleted. A parent left without subnodes deletes itself too,
			// cascading up to the root. The result is then the parent's: removing the root's only
			// subnode returns false.
			if (Root)
				return false;
			for (int i = 0; i < parent.Count; i++)
			{
				if (parent[i] == this)
				{
					parent.NodeList.RemoveAt(i);
					parent.CalculateOrder();
					break;
				}
			}
			if (parent.Count == 0)
				return parent.Delete();
			
			return true;
		}
		/// <summary>
		/// Delete all subnodes of this parent ONLY if we have childnodes
		/// </summary>
		/// <returns>True if any nodes have been deleted</returns>
		public bool DeleteSubNodes()
		{
			nodeList.Clear();
			return true;
		}

		/// <summary>
		/// Gets the previous node at the same level
		/// </summary>
		public LogicNode PreviousNode
		{
			get
			{
				if (Root)
					return null;
				// An only child gets its parent, and the first child gets its next sibling.
				if (parent.nodeList.Count < 2)
					return parent;
				LogicNode lastNode = parent.nodeList[0];
				if (lastNode == this)
					return parent.nodeList[1];
				foreach(LogicNode node in parent.nodeList)
				{
					if (node == this)
						return lastNode;
					lastNode = node;
				}
				return lastNode;
			}
		}

		/// <summary>
		/// You must call this after messing with the tree - re-index all entries
		/// </summary>
		/// <returns></returns>
		public bool CalculateOrder()
		{
			int i = 0;
			foreach (LogicNode node in nodeList)
				node.order = i++;
			return true;
		}
		public int Order
		{
			get { return order; }
		}
		/// <summary>
		/// Is this node the end of the line?
		/// </summary>
		public bool Leaf
		{
			get { return ! Branch; }
		}
		/// <summary>
		/// Whether this node is the top level or has any subordinate nodes
		/// </summary>
		public bool Branch
		{
			get 
			{ 
				if (Root)
					return true;
				if (Count > 0) 
					return true; 
				return false; 
			}
		}
		/// <summary>
		/// Top Level node?
		/// </summary>
		public bool Root
		{
			get { return ! HasParent ; }
		}
		/// <summary>
		/// Get a list of keys from the node tree
		/// </summary>
		/// <param name="keyList">list to append to</param>
		/// <returns>Updated keyList</returns>
		public bool GetKeyList(ref ArrayList keyList)
		{
			if (Branch)
			{
				foreach(LogicNode item in nodeList)
				{
					item.GetKeyList(ref keyList);
				}
			}
			else
			{
				// Keys are kept once each, in depth-first order of first appearance.
				if (!keyList.Contains(key))
					keyList.Add(key);
			}
			return true;
		}

		/// <summary>
		/// Exposes sublevel items by index
		/// </summary>
		public LogicNode this[int index]
		{
			// Get the LogicNode by index
			get
			{
				if (index < 0 || index >= Count)
					return null;
				return nodeList[index];
			}
		}
		/// <summary>
		/// Whether the statement evaluation is false
		/// </summary>
		public bool InvertResult
		{
			get { return invertResult; }
			set { invertResult = value; }
		}
		#endregion // Hierarchy

		#region Serialize(Deserialize)
		/// <summary>
		/// Writes logic association to stream
		/// </summary>
		/// <param name="br"></param>
		public void Serialize(BinaryWriter br)
		{
			int version = 1;
			// Layout is an Int32 version, a type name string, then the Text string. Deserialize
			// must read them in this order.
			br.Write(version);
			br.Write(GetType().ToString());
			br.Write(Text);
		}
		/// <summary>
		/// Reads a string from the stream
		/// </summary>
		/// <param name="br">Where to read the logic association from</param>
		public void Deserialize(BinaryReader br)
		{
			int version = br.ReadInt32();
			string testType = br.ReadString();
			Text = br.ReadString();
		}
		#endregion Serialize

		#region HasSpecialKeys
		public bool HasSpecialKeys()
		{
			bool hasSpecialKey = false;
			// Checks direct subnodes only.
			for(int i = 0; i < nodeList.Count; i++)
			{
				if (nodeList[i].Key.Equals(IndexKey))
				{
					return true;
				}
			}
			return hasSpecialKey;
		}
		#endregion // HasSpecialKeys

		public string DescriptiveText()
		{
 			string descriptiveText = "";
			if (!FilterActive())
				return "Filter is not active.";
			if (!HasSpecialKeys())
				return Text;
			// With an IndexKey subnode, this yields the direct subnodes' comparison values joined
			// by commas, such as "3,7".
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (i != 0)
					descriptiveText += ",";
				descriptiveText += nodeList[i].comparisonValue.ToString();
			}
 			return descriptiveText;
		}
	}
}
