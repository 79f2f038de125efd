/*
 * Builds the main window: all its controls, both binding managers and the relation are created as
 * get-only properties and exposed through IGeoForm. The constructor then sets the title and size,
 * places the visible controls in one flowing panel, and last creates a GeoCtrl with a one-to-many
 * relation, passing it the form.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Controller;
using Framework.baInterfaces;
using Framework.UI;
using Framework.UI.baController;

namespace App.View
{
    // The "Geo Tables" window: the Framework controls that GeoCtrl binds.
    public class GeoForm : Form, IGeoForm
    {
        /// <summary>
        /// Property initializers run before the constructor body, so every control exists by the
        /// time it is laid out and passed on.
        /// </summary>
        public ITextBox GeoTblName { get; } = new baTextBox();
        public IGrid GeoTblGrid { get; } = new baGrid();
        public IGrid EntityTableGrid { get; } = new baGrid();
        public IComboBox GeoTblKind { get; } = new baComboBox();
        public IAddEditDelete AddEditDel { get; } = new baAddEditDelete();
        /// <summary>
        /// TableName is the name by which BusinessRelation.Bind picks this manager's table from the
        /// model's data set.
        /// </summary>
        public IBindingManager BindingManager { get; } = new baBindingManager { TableName = "GeoTable" };
        public IBindingManager DetailBindingManager { get; } = new baBindingManager { TableName = "EntityTable" };
        public IBindingRelation BindingRelation { get; } = new baBindingRelation();
        public ITreeView GeoTblTreeView { get; } = new baTreeView();
        public IComboBox EntityCombo { get; } = new baComboBox();
        public ITextBox EntityTextBox { get; } = new baTextBox();
        public IAddEditDelete addEditDelDetail { get; } = new baAddEditDelete();

        /// <summary>
        /// Maps to the window title; the tests read the caption through this property.
        /// </summary>
        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public GeoForm()
        {
            Text = "Geo Tables";
            Size = new Size(900, 500);
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            // The binding managers and the relation are left out because they are not controls;
            // each listed item must be a Control, or the cast throws.
            foreach (object control in new object[] { GeoTblTreeView, GeoTblKind, GeoTblName, AddEditDel, GeoTblGrid, EntityCombo, EntityTextBox, addEditDelDetail, EntityTableGrid })
                panel.Controls.Add((Control)control);
            Controls.Add(panel);
            // Created last, once every control is on the panel; the form keeps no reference to the
            // controller.
            new GeoCtrl(this, RelationKind.OneToMany);
        }
    }
}
