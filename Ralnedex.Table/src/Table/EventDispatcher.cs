/*
 * Relays table change notifications among a set of registered observers. Each observer's four
 * change events are wired to private handlers, and each handler forwards the change to every other
 * registered observer, skipping the one that raised it so no observer gets its own change back.
 * The dispatcher also creates and exposes a RowMarking, answers which table is primary, and lets
 * callers push a selection, row order or the current markings into the observers directly.
 */
using System.Collections;
using Ralnedex.InterOp.Common;

namespace Ralnedex.Table
{
    public class EventDispatcher
    {

        /// <summary>
        /// Built once in the constructor and kept, so Remove can unsubscribe the same delegate
        /// instances that Add subscribed.
        /// </summary>
        ColumnOrderChangedHandler columnOrderDelegate;
        RowOrderChangedHandler rowOrderDelegate;
        MarkColorsChangedHandler markDelegate;
        SelectionStateChangedHandler selectionDelegate;

        /// <summary>
        /// Observers in the order added; broadcasts walk this list, so an observer must not Add or
        /// Remove during a callback, because changing an ArrayList inside its foreach throws.
        /// </summary>
        private ArrayList _TableEventObservers = new ArrayList();
        protected RowMarking _rowMarks;
        protected TableControl _primaryTable;

        public EventDispatcher(TableControl parentTableControl)
        {
            this._primaryTable = parentTableControl;
            columnOrderDelegate = new ColumnOrderChangedHandler(columnOrderChanged);
            rowOrderDelegate = new RowOrderChangedHandler(rowOrderChanged);
            markDelegate = new MarkColorsChangedHandler(markingsChanged);
            selectionDelegate = new SelectionStateChangedHandler(selectionChanged);
            _rowMarks = new RowMarking(this);
        }

        /// <summary>
        /// Null is ignored and duplicates are not checked, so adding one observer twice lists it
        /// twice and subscribes the handlers twice.
        /// </summary>
        public void Add(ITableEventObserver observer) {
            if (observer == null) return;
            _TableEventObservers.Add(observer);
            
            observer.ColOrderEvent += columnOrderDelegate;
            observer.RowOrderEvent += rowOrderDelegate;
            observer.MarkEvent += markDelegate;
            observer.SelectionEvent += selectionDelegate;

            observer.ObserverAddedToDispatcher(this);
        }

        /// <summary>
        /// Registers the observer, then optionally pushes the current markings to it straight away.
        /// </summary>
        public void Add(ITableEventObserver observer, bool sendInitialization)
        {
            Add(observer);
            if (sendInitialization)
            {
                InitializeObserver(observer);
            }
        }

        public void Remove(ITableEventObserver observer)
        {
            if (observer == null) return;
            _TableEventObservers.Remove(observer);

            observer.ColOrderEvent -= columnOrderDelegate;
            observer.RowOrderEvent -= rowOrderDelegate;
            observer.MarkEvent -= markDelegate;
            observer.SelectionEvent -= selectionDelegate;

            observer.ObserverRemovedFromDispatcher(this);



        }

        public RowMarking TheMarkings
        {
            get { return _rowMarks; }
        }

        public TableControl PrimaryTable
        {
            get
            {
                // Prefers the first registered observer that is a TableControl and falls back to
                // the constructor's table only when none is registered.
                foreach (ITableEventObserver ob in _TableEventObservers)
                {
                    if (ob is TableControl)
                        return (TableControl)ob;
                }
                return this._primaryTable;
            }
        }
        public void SelectIndices(int[] indices)
        {
            // A null originator matches no registered observer, so every observer is told about
            // the selection.
            selectionChanged(null, indices);
        }
        public void SetRowOrder(ITableEventObserver originator, int[] neworder) {
            rowOrderChanged(originator, neworder);
        }

        public void InitializeObserver(ITableEventObserver updateTarget) {
            // Uses a null originator, so the target treats the current markings as a change from
            // outside.
            updateTarget.MarkColorsChanged(null, TheMarkings.MarkedRows, TheMarkings.ListOfMarks);
        }

        // Event functions
        void selectionChanged(ITableEventObserver originator, int[] selectedRowIndices)  {
            foreach (ITableEventObserver observer in _TableEventObservers) {
                if (observer != originator)
                    observer.SelectionStateChanged(originator, selectedRowIndices);
            }
        }
        public void markingsChanged(ITableEventObserver originator, Hashtable markedRows, Hashtable markColors) {
            foreach (ITableEventObserver observer in _TableEventObservers)
            {
                if (observer != originator)
                    observer.MarkColorsChanged(originator, markedRows, markColors);
            }
        }
        void rowOrderChanged(ITableEventObserver originator, int[] rowOrder) {
            foreach (ITableEventObserver observer in _TableEventObservers)
            {
                if (observer != originator)
                    observer.RowOrderChanged(originator, rowOrder);
            }
        }
        void columnOrderChanged(ITableEventObserver originator, int[] colOrder) {
            foreach (ITableEventObserver observer in _TableEventObservers)
            {
                if (observer != originator)
                    observer.ColumnOrderChanged(originator, colOrder);
            }
        }

    }//end EventDispatcher
}
