/*
 * Connects a form for editing a hierarchical table to a master/detail binding. The master binding
 * manager feeds the name box, kind combo, tree view and grid. The detail binding manager feeds the
 * entity grid, combo and text box, and the two are linked by master "ID" to detail "GeoTableFK".
 * The constructor sets up these bindings, then builds a BusinessRelation over the form's relation
 * and a new BaseModel and subscribes handlers to its confirmation events. Before handlers check
 * the row, stamp it "Added" or "Edited" and fill its link columns, or cancel. After handlers copy
 * the returned ID into the row, or reload the table when the result is not positive. The caption
 * is rewritten on relation changes, transaction state changes and internal errors.
 */
using System;
using App.BusinessController;
using System.Data;
using System.Reflection;
using Framework.baInterfaces;
using Framework.Lib;

namespace App.Controller
{
    /// <summary>
    /// Controls and binding objects the form must supply; GeoCtrl reads each of them once in its
    /// constructor and only writes Caption afterwards.
    /// </summary>
    public interface IGeoForm
    {
        string Caption
        {
            get;
            set;
        }

        ITextBox GeoTblName
        {
            get;
        }

        IGrid GeoTblGrid
        {
            get;
        }

        IGrid EntityTableGrid
        {
            get;
        }

        IComboBox GeoTblKind
        {
            get;
        }

        Framework.UI.baController.IAddEditDelete AddEditDel
        {
            get;
        }

        IBindingManager BindingManager
        {
            get;
        }

        IBindingManager DetailBindingManager
        {
            get;
        }

        IBindingRelation BindingRelation
        {
            get;
        }

        ITreeView GeoTblTreeView
        {
            get;
        }

        IComboBox EntityCombo
        {
            get;
        }

        ITextBox EntityTextBox
        {
            get;
        }

        Framework.UI.baController.IAddEditDelete addEditDelDetail
        {
            get;
        }
    }

    /// <summary>
    /// Holds no row data of its own and works only through the form's binding managers and the
    /// event arguments passed to its handlers.
    /// </summary>
    public class GeoCtrl
    {
        public IGeoForm theForm;
        public IBaseModel theModel;
        /// <summary>
        /// Caption saved after the last relation change; the transaction-state handler appends the
        /// node count to this saved text, so that suffix is replaced rather than repeated. If
        /// RelationChanged has not fired yet, the caption becomes just the node-count text.
        /// </summary>
        private string FormCaption = "";

        /// <summary>
        /// Default state for both binding managers, which the after-edit handlers restore when an
        /// update returns a non-positive result.
        /// </summary>
        public const TransactionStateKind InitialTransactionStateKind = TransactionStateKind.View;

        public GeoCtrl(IGeoForm theForm, RelationKind kind)
        {
            try
            {
                this.theForm = theForm;
                theModel = new BaseModel();

                // Master key "ID" is paired with detail column "GeoTableFK"; the before-add and
                // before-edit detail handlers write the same pairing into each detail row.
                theForm.BindingRelation.MasterBindingManager = theForm.BindingManager;
                theForm.BindingRelation.DetailBindingManager = theForm.DetailBindingManager;
                theForm.BindingRelation.MasterPrimaryKey = "ID";
                theForm.BindingRelation.DetailForeignKey = "GeoTableFK";
                // Subscribed before Relation is assigned, so that assignment reaches the caption
                // handler if it raises RelationChanged.
                theForm.BindingRelation.RelationChanged += new EventHandler(BindingRelation_RelationChanged);
                theForm.BindingRelation.Relation = kind;

                theForm.AddEditDel.BindingManager = theForm.BindingManager;

                theForm.GeoTblName.BindingManager = theForm.BindingManager;
                theForm.GeoTblName.TextField = "Name";
                theForm.GeoTblName.Behaviour = ComponentUsage.ReadAndWrite;

                theForm.GeoTblKind.BindingManager = theForm.BindingManager;
                theForm.GeoTblKind.TextField = "Name";
                theForm.GeoTblKind.ValueField = "ID";
                theForm.GeoTblKind.Behaviour = ComponentUsage.SystemSets;

                theForm.GeoTblTreeView.BindingManager = theForm.BindingManager;
                theForm.GeoTblTreeView.TextField = "Name";
                theForm.GeoTblTreeView.ValueField = "ID";
                theForm.GeoTblTreeView.ValueParentField = "ParentID";
                theForm.GeoTblTreeView.Behaviour = ComponentUsage.SystemSets;

                theForm.GeoTblGrid.BindingManager = theForm.BindingManager;
                theForm.GeoTblGrid.ValueField = "ID";
                theForm.GeoTblGrid.Behaviour = ComponentUsage.SystemSets;

                // The controls from here down bind to the detail manager, so they follow the
                // master row chosen through the relation.
                theForm.EntityTableGrid.BindingManager = theForm.DetailBindingManager;
                theForm.EntityTableGrid.ValueField = "ID";
                theForm.EntityTableGrid.Behaviour = ComponentUsage.SystemSets;

                theForm.EntityCombo.BindingManager = theForm.DetailBindingManager;
                theForm.EntityCombo.TextField = "Name";
                theForm.EntityCombo.ValueField = "ID";
                theForm.EntityCombo.Behaviour = ComponentUsage.SystemSets;

                theForm.EntityTextBox.BindingManager = theForm.DetailBindingManager;
                theForm.EntityTextBox.TextField = "Name";
                theForm.EntityTextBox.Behaviour = ComponentUsage.ReadAndWrite;

                theForm.addEditDelDetail.BindingManager = theForm.DetailBindingManager;

                theForm.BindingManager.DefaultTransactionState = InitialTransactionStateKind;
                theForm.DetailBindingManager.DefaultTransactionState = InitialTransactionStateKind;

                theForm.GeoTblKind.Focus();


                // All confirmation handlers are attached before Bind is called.
                BusinessRelation businessRelation = new BusinessRelation(theForm.BindingRelation, theModel);
                businessRelation.InternalException += 
                    new BusinessRelationExceptionEventHandler(businessRelation_InternalException);
                businessRelation.MasterBeforeAddConfirmed += 
                    new MasterBeforeAddConfirmedEventHandler(businessRelation_MasterBeforeAddConfirmed);
                businessRelation.MasterAfterAddConfirmed += 
                    new MasterAfterAddConfirmedEventHandler(businessRelation_MasterAfterAddConfirmed);
                businessRelation.MasterBeforeDeleteConfirmed += 
                    new MasterBeforeDeleteConfirmedEventHandler(businessRelation_MasterBeforeDeleteConfirmed);
                businessRelation.MasterBeforeEditConfirmed += 
                    new MasterBeforeEditConfirmedEventHandler(businessRelation_MasterBeforeEditConfirmed);
                businessRelation.MasterAfterEditConfirmed += 
                    new MasterAfterEditConfirmedEventHandler(businessRelation_MasterAfterEditConfirmed);
                businessRelation.DetailBeforeDeleteConfirmed += 
                    new DetailBeforeDeleteConfirmedEventHandler(businessRelation_DetailBeforeDeleteConfirmed);
                businessRelation.DetailBeforeEditConfirmed += 
                    new DetailBeforeEditConfirmedEventHandler(businessRelation_DetailBeforeEditConfirmed);
                businessRelation.DetailAfterEditConfirmed += 
                    new DetailAfterEditConfirmedEventHandler(businessRelation_DetailAfterEditConfirmed);
                businessRelation.DetailBeforeAddConfirmed += 
                    new DetailBeforeAddConfirmedEventHandler(businessRelation_DetailBeforeAddConfirmed);
                businessRelation.DetailAfterAddConfirmed += 
                    new DetailAfterAddConfirmedEventHandler(businessRelation_DetailAfterAddConfirmed);
                businessRelation.Bind();

                theForm.BindingManager.TransactionStateChanged += 
                    new TransactionStateChangeEventHandler(BindingManager_TransactionStateChanged);
            }
            catch (System.Exception e)
            {
                // Wraps any setup failure with the constructor's method info, so a half-configured
                // form never reaches the caller silently.
                throw new baControllerException(e, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The returned value is parsed as an int; a value of zero or less, for example "0",
        /// reloads the detail DataSource from the model's data set table of the same TableName and
        /// resets the state. A non-numeric value makes int.Parse throw.
        /// </summary>
        private void businessRelation_DetailAfterEditConfirmed(object sender, AfterConfirmedEventArgs e)
        {
            if (int.Parse(e.ReturnValue.ToString()) <= 0)
            {
                e.DetailBindingManager.DataSource = e.BaseModel.GetDataSet().Tables[e.DetailBindingManager.TableName];
                e.DetailBindingManager.TransactionState = e.DetailBindingManager.DefaultTransactionState;
            }
        }

        /// <summary>
        /// Lets the edit go ahead only when every primary key column of the detail table has a
        /// value in the current row. A null master ID is stored as link 0.
        /// </summary>
        private void businessRelation_DetailBeforeEditConfirmed(object sender, BeforeConfirmedEventArgs e)
        {
            DataTable aDataTable = (DataTable)e.DetailBindingManager.DataSource;

            if (!(HasNullValue(e.DetailBindingManager, aDataTable.PrimaryKey)))
            {
                e.DetailBindingManager["Kind"] = "Edited";

                if (e.MasterBindingManager["ID"] == null)
                    e.DetailBindingManager["GeoTableFK"] = 0;
                else
                    e.DetailBindingManager["GeoTableFK"] = e.MasterBindingManager["ID"];

                e.Cancel = false;
            }
            else
                e.Cancel = true;
        }

        /// <summary>
        /// Writes the value returned for the add into the new detail row's ID.
        /// </summary>
        private void businessRelation_DetailAfterAddConfirmed(object sender, AfterConfirmedEventArgs e)
        {
            e.DetailBindingManager["ID"] = e.ReturnValue;
        }

        /// <summary>
        /// A detail row with no Name is refused. Otherwise it is marked "Added" and linked to the
        /// master ID, or to 0 when that ID is null.
        /// </summary>
        private void businessRelation_DetailBeforeAddConfirmed(object sender, BeforeConfirmedEventArgs e)
        {

            if (e.DetailBindingManager["Name"] != null)
            {
                e.DetailBindingManager["Kind"] = "Added";

                if (e.MasterBindingManager["ID"] == null)
                    e.DetailBindingManager["GeoTableFK"] = 0;
                else
                    e.DetailBindingManager["GeoTableFK"] = e.MasterBindingManager["ID"];

                e.Cancel = false;
            }
            else
                e.Cancel = true;
        }

        /// <summary>
        /// Cancels the delete when any key value of the current detail row is null.
        /// </summary>
        private void businessRelation_DetailBeforeDeleteConfirmed(object sender, BeforeConfirmedEventArgs e)
        {
            DataTable aDataTable = (DataTable)e.DetailBindingManager.DataSource;

            if (HasNullValue(e.DetailBindingManager, aDataTable.PrimaryKey))
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Same rule as the detail delete, applied to the master table's key columns.
        /// </summary>
        private void businessRelation_MasterBeforeDeleteConfirmed(object sender, BeforeConfirmedEventArgs e)
        {
            DataTable aDataTable = (DataTable)e.MasterBindingManager.DataSource;

            if (HasNullValue(e.MasterBindingManager, aDataTable.PrimaryKey))
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Key column names come from the detail table's DataSource, while their values are read
        /// from the master manager. The row is marked "Edited" only when none of them is null.
        /// </summary>
        private void businessRelation_MasterBeforeEditConfirmed(object sender, BeforeConfirmedEventArgs e)
        {
            DataTable aDataTable = (DataTable)e.DetailBindingManager.DataSource;

            if (!(HasNullValue(e.MasterBindingManager, aDataTable.PrimaryKey)))
            {
                e.MasterBindingManager["Kind"] = "Edited";

                e.Cancel = false;
            }
            else
                e.Cancel = true;
        }


        /// <summary>
        /// Master counterpart of the detail after-edit handler: a result of zero or less reloads
        /// the master table from the model and restores the default state.
        /// </summary>
        private void businessRelation_MasterAfterEditConfirmed(object sender, AfterConfirmedEventArgs e)
        {
            if (int.Parse(e.ReturnValue.ToString()) <= 0)
            {
                e.MasterBindingManager.DataSource = e.BaseModel.GetDataSet().Tables[e.MasterBindingManager.TableName];
                e.MasterBindingManager.TransactionState = e.MasterBindingManager.DefaultTransactionState;
            }
        }

        /// <summary>
        /// A master row with no Name is refused. Otherwise its parent becomes the ID of the row
        /// that was current before the add, taken from Original. For example, adding while row 7 is
        /// current gives ParentID 7, and Original ID 0 gives "-1". Convert.ToDecimal turns a null
        /// into 0, so a null ID also gives "-1".
        /// </summary>
        private void businessRelation_MasterBeforeAddConfirmed(object sender, BeforeConfirmedEventArgs e)
        {

            if (e.MasterBindingManager["Name"] == null)
                e.Cancel = true;
            else
            {
                e.MasterBindingManager["Kind"] = "Added";

                if (Convert.ToDecimal(e.MasterBindingManager.Original["ID"]) == 0)
                    e.MasterBindingManager["ParentID"] = "-1";
                else
                    e.MasterBindingManager["ParentID"] = e.MasterBindingManager.Original["ID"];

                e.Cancel = false;
            }
        }

        /// <summary>
        /// Stores the value returned for the add as the new master row's ID.
        /// </summary>
        private void businessRelation_MasterAfterAddConfirmed(object sender, AfterConfirmedEventArgs e)
        {
                e.MasterBindingManager["ID"] = e.ReturnValue;
        }

        /// <summary>
        /// Reports the exception and its source in the caption, not by throwing.
        /// </summary>
        private void businessRelation_InternalException(object sender, BusinessRelationExceptionEventArgs e)
        {
            theForm.Caption = e.AnException + " in " + e.TheSource;
        }

        /// <summary>
        /// Ignores the old and new states and only refreshes the node count shown after the saved
        /// caption.
        /// </summary>
        private void BindingManager_TransactionStateChanged(object sender, 
            TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
        {
            theForm.Caption = FormCaption + ", Total Number of Nodes = " + theForm.GeoTblTreeView.Count.ToString();      
        }

        void BindingRelation_RelationChanged(object sender, EventArgs e)
        {
            // Appends the relation name to the existing caption, so each change adds one more
            // suffix, for example "Geo (A) (B)". The result is saved for the node-count handler.
            theForm.Caption = theForm.Caption + " (" + theForm.BindingRelation.Relation.ToString() + ")";
            FormCaption = theForm.Caption;
        }

        /// <summary>
        /// Returns true at the first key column whose value is null in the current row. An empty
        /// key array returns false, so a table without a primary key never causes a cancel here.
        /// </summary>
        private bool HasNullValue(IBindingManager bManager, DataColumn[] cols)
        {
            foreach (DataColumn col in cols)
            {
                if (bManager[col.ColumnName] == null)
                    return true;
            }
            return false;
        }
    }
}
