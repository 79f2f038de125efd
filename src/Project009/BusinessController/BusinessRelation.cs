/*
 * Connects a master and a detail binding manager to an IBaseModel so that what each manager
 * confirms is saved in the model. Bind gives both managers their tables from one fresh copy of the
 * model's data and subscribes to their Confirming events; it has to run before confirmations reach
 * the model. The handler picks Add, Edit or Delete from the manager's transaction state, raises a
 * before-event whose handlers may cancel, calls the model, and for Add and Edit raises an
 * after-event with the model's result. Any exception is reported through InternalException and
 * turned into a cancel for the confirming manager.
 */
using System;
using System.ComponentModel;
using System.Data;
using Framework.baInterfaces;

namespace App.BusinessController
{
    /// <summary>
    /// Handlers set Cancel to stop the model call; the value is then handed back to the binding
    /// manager as its own cancel.
    /// </summary>
    public class BeforeConfirmedEventArgs : EventArgs
    {
        public IBindingManager MasterBindingManager;
        public IBindingManager DetailBindingManager;
        public bool Cancel;
    }

    /// <summary>
    /// One instance of this type serves as both the before-args and the after-args of a
    /// confirmation, so a handler of the after-event sees what the before-handlers set. ReturnValue
    /// is what the model call gave: the new ID from Add with BaseModel, or 1 or 0 from its Edit and
    /// Delete.
    /// </summary>
    public class AfterConfirmedEventArgs : BeforeConfirmedEventArgs
    {
        public IBaseModel BaseModel;
        public object ReturnValue;
    }

    /// <summary>
    /// Carries only the exception message, plus a label such as "Master Add" naming the manager and
    /// the transaction state.
    /// </summary>
    public class BusinessRelationExceptionEventArgs : EventArgs
    {
        public string AnException;
        public string TheSource;
    }

    /// <summary>
    /// One delegate per manager and operation; delete has only a before-event because the handler
    /// raises no event after a delete.
    /// </summary>
    public delegate void BusinessRelationExceptionEventHandler(object sender, BusinessRelationExceptionEventArgs e);
    public delegate void MasterBeforeAddConfirmedEventHandler(object sender, BeforeConfirmedEventArgs e);
    public delegate void MasterAfterAddConfirmedEventHandler(object sender, AfterConfirmedEventArgs e);
    public delegate void MasterBeforeEditConfirmedEventHandler(object sender, BeforeConfirmedEventArgs e);
    public delegate void MasterAfterEditConfirmedEventHandler(object sender, AfterConfirmedEventArgs e);
    public delegate void MasterBeforeDeleteConfirmedEventHandler(object sender, BeforeConfirmedEventArgs e);
    public delegate void DetailBeforeAddConfirmedEventHandler(object sender, BeforeConfirmedEventArgs e);
    public delegate void DetailAfterAddConfirmedEventHandler(object sender, AfterConfirmedEventArgs e);
    public delegate void DetailBeforeEditConfirmedEventHandler(object sender, BeforeConfirmedEventArgs e);
    public delegate void DetailAfterEditConfirmedEventHandler(object sender, AfterConfirmedEventArgs e);
    public delegate void DetailBeforeDeleteConfirmedEventHandler(object sender, BeforeConfirmedEventArgs e);

    // Saves what the master and detail binding managers confirm through the model, with events before and after.
    public class BusinessRelation
    {
        private IBindingRelation relation;
        private IBaseModel model;

        public event BusinessRelationExceptionEventHandler InternalException;
        public event MasterBeforeAddConfirmedEventHandler MasterBeforeAddConfirmed;
        public event MasterAfterAddConfirmedEventHandler MasterAfterAddConfirmed;
        public event MasterBeforeEditConfirmedEventHandler MasterBeforeEditConfirmed;
        public event MasterAfterEditConfirmedEventHandler MasterAfterEditConfirmed;
        public event MasterBeforeDeleteConfirmedEventHandler MasterBeforeDeleteConfirmed;
        public event DetailBeforeAddConfirmedEventHandler DetailBeforeAddConfirmed;
        public event DetailAfterAddConfirmedEventHandler DetailAfterAddConfirmed;
        public event DetailBeforeEditConfirmedEventHandler DetailBeforeEditConfirmed;
        public event DetailAfterEditConfirmedEventHandler DetailAfterEditConfirmed;
        public event DetailBeforeDeleteConfirmedEventHandler DetailBeforeDeleteConfirmed;

        /// <summary>
        /// Only stores the two objects; nothing is bound or subscribed until Bind runs.
        /// </summary>
        public BusinessRelation(IBindingRelation relation, IBaseModel model)
        {
            this.relation = relation;
            this.model = model;
        }

        public void Bind()
        {
            // Both tables come from the same copy, so master and detail share one DataSet,
            // separate from the model's stored one.
            DataSet aDataSet = model.GetDataSet();
            // Each manager's TableName picks its table from the copy, for example GeoTable for the
            // master in GeoForm.
            relation.DetailBindingManager.DataSource = aDataSet.Tables[relation.DetailBindingManager.TableName];
            relation.MasterBindingManager.DataSource = aDataSet.Tables[relation.MasterBindingManager.TableName];
            // Both managers share one handler, which tells them apart by comparing the sender with
            // the master manager.
            relation.MasterBindingManager.Confirming += new CancelEventHandler(BindingManager_Confirming);
            relation.DetailBindingManager.Confirming += new CancelEventHandler(BindingManager_Confirming);
        }

        private void BindingManager_Confirming(object sender, CancelEventArgs e)
        {
            IBindingManager bManager = (IBindingManager)sender;
            // Reference comparison: any sender that is not the master manager is treated as the
            // detail.
            bool master = bManager == relation.MasterBindingManager;
            // Read once, so the branch taken and the exception label both use the state as it was
            // when confirming began.
            TransactionStateKind state = bManager.TransactionState;
            // The args are built before the try block so that the catch can still set Cancel on
            // them.
            AfterConfirmedEventArgs args = new AfterConfirmedEventArgs { MasterBindingManager = relation.MasterBindingManager, DetailBindingManager = relation.DetailBindingManager, BaseModel = model };
            try
            {
                if (state == TransactionStateKind.Add)
                {
                    if (master)
                        MasterBeforeAddConfirmed?.Invoke(this, args);
                    else
                        DetailBeforeAddConfirmed?.Invoke(this, args);
                    if (!args.Cancel)
                    {
                        // The manager's current row goes to the model; with BaseModel the ID it
                        // returns is the new key, not the one in that row.
                        args.ReturnValue = model.Add(bManager.Current);
                        if (master)
                            MasterAfterAddConfirmed?.Invoke(this, args);
                        else
                            DetailAfterAddConfirmed?.Invoke(this, args);
                    }
                }
                else if (state == TransactionStateKind.Edit)
                {
                    if (master)
                        MasterBeforeEditConfirmed?.Invoke(this, args);
                    else
                        DetailBeforeEditConfirmed?.Invoke(this, args);
                    if (!args.Cancel)
                    {
                        // A result of 0 from the model (no stored row with that ID) does not
                        // cancel the confirmation; only a handler or an exception does.
                        args.ReturnValue = model.Edit(bManager.Current);
                        if (master)
                            MasterAfterEditConfirmed?.Invoke(this, args);
                        else
                            DetailAfterEditConfirmed?.Invoke(this, args);
                    }
                }
                else
                {
                    // Every state other than Add and Edit lands here and is saved as a delete.
                    if (master)
                        MasterBeforeDeleteConfirmed?.Invoke(this, args);
                    else
                        DetailBeforeDeleteConfirmed?.Invoke(this, args);
                    // Unlike Add and Edit, a delete raises no event after the model call.
                    if (!args.Cancel)
                        args.ReturnValue = model.Delete(bManager.Current);
                }
            }
            catch (Exception ex)
            {
                // If the model call already succeeded and only an after-event handler throws, the
                // model keeps the change while the manager is still told to cancel.
                args.Cancel = true;
                // The label joins the side and the enum name, for example "Master " and Add give
                // "Master Add".
                InternalException?.Invoke(this, new BusinessRelationExceptionEventArgs { AnException = ex.Message, TheSource = (master ? "Master " : "Detail ") + state });
            }
            // Set on every path, so a cancel from a before-handler or from an exception reaches
            // the binding manager.
            e.Cancel = args.Cancel;
        }
    }
}
