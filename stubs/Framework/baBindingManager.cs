// Stand-in for the maker's Framework library: a binding manager over a table's current rows, and the master-detail relation.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Framework.baInterfaces;

namespace Framework.UI
{
    public class baBindingManager : IBindingManager
    {
        private int position;
        private DataRow newRow;
        private TransactionStateKind state;
        public string TableName { get; set; }
        public DataView View { get; private set; }
        public Hashtable Original { get; } = new Hashtable();
        public TransactionStateKind DefaultTransactionState { get; set; }
        public event EventHandler CurrentChanged;
        public event CancelEventHandler Confirming;
        public event TransactionStateChangeEventHandler TransactionStateChanged;

        public object DataSource
        {
            get { return View.Table; }
            set
            {
                View = new DataView((DataTable)value, View?.RowFilter, "", DataViewRowState.CurrentRows);
                Position = 0;
            }
        }

        public int Position
        {
            get { return position; }
            set
            {
                if (state == DefaultTransactionState)
                    position = value;
                CurrentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public DataRow Current { get { return newRow ?? (position < View.Count ? View[position].Row : null); } }

        public object this[string field]
        {
            get
            {
                object value = Current?[field];
                return value is DBNull || "".Equals(value) ? null : value;
            }
            set { Current[field] = value ?? DBNull.Value; }
        }

        public TransactionStateKind TransactionState
        {
            get { return state; }
            set
            {
                TransactionStateChangeArgs was = new TransactionStateChangeArgs { TransactionState = state };
                newRow = null;
                if (value == DefaultTransactionState)
                    Current?.RejectChanges();
                Original.Clear();
                foreach (DataColumn col in View.Table.Columns)
                    Original[col.ColumnName] = this[col.ColumnName];
                if (value == TransactionStateKind.Add)
                    newRow = View.Table.NewRow();
                state = value;
                CurrentChanged?.Invoke(this, EventArgs.Empty);
                TransactionStateChanged?.Invoke(this, was, new TransactionStateChangeArgs { TransactionState = value });
            }
        }

        public void Confirm()
        {
            if (state == DefaultTransactionState)
                return;
            CancelEventArgs e = new CancelEventArgs();
            Confirming?.Invoke(this, e);
            if (e.Cancel || state == DefaultTransactionState)
                return;
            if (state == TransactionStateKind.Add)
                View.Table.Rows.Add(newRow);
            if (state == TransactionStateKind.Delete)
                Current.Delete();
            View.Table.AcceptChanges();
            TransactionState = DefaultTransactionState;
        }
    }

    public class baBindingRelation : IBindingRelation
    {
        private RelationKind relation;
        public IBindingManager MasterBindingManager { get; set; }
        public IBindingManager DetailBindingManager { get; set; }
        public string MasterPrimaryKey { get; set; }
        public string DetailForeignKey { get; set; }
        public event EventHandler RelationChanged;

        public RelationKind Relation
        {
            get { return relation; }
            set
            {
                relation = value;
                MasterBindingManager.CurrentChanged += delegate
                {
                    DetailBindingManager.View.RowFilter = DetailForeignKey + " = " + (MasterBindingManager[MasterPrimaryKey] ?? 0);
                    DetailBindingManager.Position = 0;
                };
                RelationChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
