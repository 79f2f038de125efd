// Stand-in for the maker's Framework library: its controls, each refilled when its binding manager's current row changes.
using System;
using System.Data;
using System.Windows.Forms;
using Framework.baInterfaces;
using Framework.UI.baController;

namespace Framework.UI
{
    public class baTextBox : TextBox, ITextBox
    {
        private IBindingManager bManager;
        public string TextField { get; set; }
        public ComponentUsage Behaviour { get; set; }

        public IBindingManager BindingManager
        {
            get { return bManager; }
            set
            {
                bManager = value;
                bManager.CurrentChanged += delegate { Text = Convert.ToString(bManager[TextField]); };
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (bManager.TransactionState != bManager.DefaultTransactionState)
                bManager[TextField] = Text;
            base.OnTextChanged(e);
        }
    }

    public class baGrid : DataGridView, IGrid
    {
        private IBindingManager bManager;
        public string ValueField { get; set; }
        public ComponentUsage Behaviour { get; set; }

        public IBindingManager BindingManager
        {
            get { return bManager; }
            set
            {
                bManager = value;
                ReadOnly = true;
                AllowUserToAddRows = false;
                bManager.CurrentChanged += delegate { DataSource = bManager.View.ToTable(); };
            }
        }
    }

    public class baComboBox : ComboBox, IComboBox
    {
        private IBindingManager bManager;
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public ComponentUsage Behaviour { get; set; }

        public IBindingManager BindingManager
        {
            get { return bManager; }
            set
            {
                bManager = value;
                DropDownStyle = ComboBoxStyle.DropDownList;
                bManager.CurrentChanged += delegate
                {
                    DisplayMember = TextField;
                    ValueMember = ValueField;
                    DataSource = bManager.View.ToTable();
                    SelectedIndex = bManager.Position < Items.Count ? bManager.Position : -1;
                };
            }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            bManager.Position = SelectedIndex;
        }
    }

    public class baTreeView : TreeView, ITreeView
    {
        private IBindingManager bManager;
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public string ValueParentField { get; set; }
        public ComponentUsage Behaviour { get; set; }
        public int Count { get { return GetNodeCount(true); } }

        public IBindingManager BindingManager
        {
            get { return bManager; }
            set
            {
                bManager = value;
                bManager.CurrentChanged += delegate
                {
                    Nodes.Clear();
                    for (int i = 0; i < bManager.View.Count; i++)
                    {
                        DataRowView row = bManager.View[i];
                        TreeNode[] parents = Nodes.Find(row[ValueParentField].ToString(), true);
                        TreeNode node = (parents.Length > 0 ? parents[0].Nodes : Nodes).Add(row[ValueField].ToString(), row[TextField].ToString());
                        node.Tag = i;
                        if (i == bManager.Position)
                            SelectedNode = node;
                    }
                    ExpandAll();
                };
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (e.Action != TreeViewAction.Unknown)
                bManager.Position = (int)e.Node.Tag;
        }
    }

    public class baAddEditDelete : FlowLayoutPanel, IAddEditDelete
    {
        public IBindingManager BindingManager { get; set; }

        public baAddEditDelete()
        {
            AutoSize = true;
            foreach (string name in new[] { "Add", "Edit", "Delete", "OK", "Cancel" })
            {
                Button button = new Button { Text = name };
                button.Click += delegate
                {
                    if (name == "OK")
                        BindingManager.Confirm();
                    else
                        BindingManager.TransactionState = name == "Cancel" ? BindingManager.DefaultTransactionState : (TransactionStateKind)Enum.Parse(typeof(TransactionStateKind), name);
                };
                Controls.Add(button);
            }
        }
    }
}
