/*
 * Declares the contract for table views that share selection, mark-color, row-order and
 * column-order changes. Each change arrives as a handler method that takes the originating
 * observer, and also as an event whose delegate matches that method. Two hooks report being added
 * to or removed from a dispatcher, which is passed as a plain object.
 */
using System.Collections;

namespace Ralnedex.InterOp.Common
{
    /// <summary>
    /// Summary description for ITableEventObserver.
    /// </summary>

    [ExcludeFromObfuscationAttribute()]
    public interface ITableEventObserver
    {
        // standard eventHandlers for table views
        void    SelectionStateChanged(ITableEventObserver originator, int[] selectedRowIndices);
        void    MarkColorsChanged(ITableEventObserver originator, System.Collections.Hashtable markedRows, System.Collections.Hashtable markColors);
        void    RowOrderChanged(ITableEventObserver originator, int[] newRowOrder);
        void    ColumnOrderChanged(ITableEventObserver originator, int[] newColumnOrder);
		// these are required in order to support EventAggregation
		event SelectionStateChangedHandler SelectionEvent;
		event MarkColorsChangedHandler MarkEvent;
		event RowOrderChangedHandler RowOrderEvent;
		event ColumnOrderChangedHandler ColOrderEvent;
        void ObserverAddedToDispatcher(object dispatcher);
        void ObserverRemovedFromDispatcher(object dispatcher);
    }
    /// <summary>
    /// defining the standard event signatures
    /// </summary>
    public delegate void SelectionStateChangedHandler(ITableEventObserver originator, int[] selectedRowIndices);
    /// <summary>
    /// Each delegate has the same parameters as its matching interface method, so one observer's
    /// handler method can be subscribed directly to another observer's event.
    /// </summary>
    public delegate void MarkColorsChangedHandler(ITableEventObserver originator, System.Collections.Hashtable markedRows, System.Collections.Hashtable markColors);
    public delegate void RowOrderChangedHandler(ITableEventObserver originator, int[] newRowOrder);
    public delegate void ColumnOrderChangedHandler(ITableEventObserver originator, int[] newColOrder);
}
