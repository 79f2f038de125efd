// Stand-in for the maker's Framework library: its interfaces, enums, event args and exception.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;

namespace Framework.baInterfaces
{
    public enum ComponentUsage { ReadAndWrite, SystemSets }

    public enum TransactionStateKind { View, Add, Edit, Delete }

    public enum RelationKind { OneToMany }

    public class TransactionStateChangeArgs : EventArgs
    {
        public TransactionStateKind TransactionState;
    }

    public delegate void TransactionStateChangeEventHandler(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will);

    public interface IBindingManager
    {
        object DataSource { get; set; }
        string TableName { get; }
        DataView View { get; }
        int Position { get; set; }
        DataRow Current { get; }
        object this[string field] { get; set; }
        Hashtable Original { get; }
        TransactionStateKind TransactionState { get; set; }
        TransactionStateKind DefaultTransactionState { get; set; }
        event EventHandler CurrentChanged;
        event CancelEventHandler Confirming;
        event TransactionStateChangeEventHandler TransactionStateChanged;
        void Confirm();
    }

    public interface IBindingRelation
    {
        IBindingManager MasterBindingManager { get; set; }
        IBindingManager DetailBindingManager { get; set; }
        string MasterPrimaryKey { get; set; }
        string DetailForeignKey { get; set; }
        RelationKind Relation { get; set; }
        event EventHandler RelationChanged;
    }

    public interface ITextBox
    {
        IBindingManager BindingManager { get; set; }
        string TextField { get; set; }
        ComponentUsage Behaviour { get; set; }
    }

    public interface IGrid
    {
        IBindingManager BindingManager { get; set; }
        string ValueField { get; set; }
        ComponentUsage Behaviour { get; set; }
    }

    public interface IComboBox : IGrid
    {
        string TextField { get; set; }
        bool Focus();
    }

    public interface ITreeView : IComboBox
    {
        string ValueParentField { get; set; }
        int Count { get; }
    }
}

namespace Framework.UI.baController
{
    public interface IAddEditDelete
    {
        Framework.baInterfaces.IBindingManager BindingManager { get; set; }
    }
}

namespace Framework.Lib
{
    public class baControllerException : Exception
    {
        public baControllerException(Exception e, MethodBase method) : base(e.Message + " in " + method.Name, e)
        {
        }
    }
}
