/*
 * xUnit tests that drive a GeoForm through its binding managers the way its buttons would: set a
 * transaction state, type a name into the matching text box, then confirm. They check the window
 * caption, values in the current row, and that the detail manager follows the selected master row.
 * xUnit makes a new instance of the class for each test, so every test starts with its own form.
 */
using System.Data;
using System.Windows.Forms;
using App.View;
using Framework.baInterfaces;
using Xunit;
using static Framework.baInterfaces.TransactionStateKind;

public class GeoFormTests
{
    GeoForm form = new GeoForm();

    /// <summary>
    /// The name is typed after the state is set so that the edit applies to the row being added or
    /// edited; a null name leaves the text box alone, as deletes need.
    /// </summary>
    void Confirm(IBindingManager bManager, TransactionStateKind state, string name = null)
    {
        bManager.TransactionState = state;
        if (name != null)
            ((TextBox)(bManager == form.BindingManager ? form.GeoTblName : form.EntityTextBox)).Text = name;
        bManager.Confirm();
    }

    [Fact]
    public void GeoNodes()
    {
        Assert.Equal("Geo Tables (OneToMany)", form.Caption);
        // Confirming an empty name is expected to be refused, leaving the manager still in Add.
        Confirm(form.BindingManager, Add, "");
        Assert.Equal(Add, form.BindingManager.TransactionState);
        Confirm(form.BindingManager, Add, "World");
        Confirm(form.BindingManager, Add, "Europe");
        Assert.Equal("Geo Tables (OneToMany), Total Number of Nodes = 2", form.Caption);
        form.BindingManager.Position = 1;
        // The second node, Europe, is expected to hang under World, whose ID is 1.
        Assert.Equal(1, form.BindingManager["ParentID"]);
        Confirm(form.BindingManager, Edit, "EU");
        // The edit is expected to set Kind to "Edited" on the saved row.
        Assert.Equal("Edited", form.BindingManager["Kind"]);
        Confirm(form.BindingManager, Delete);
        Assert.EndsWith("Nodes = 1", form.Caption);
    }

    [Fact]
    public void Entities()
    {
        Confirm(form.BindingManager, Add, "World");
        Confirm(form.BindingManager, Add, "Asia");
        Confirm(form.DetailBindingManager, Add, "Paris");
        // The entity is expected to link to World, the master row selected while it was added.
        Assert.Equal(1, form.DetailBindingManager["GeoTableFK"]);
        form.BindingManager.Position = 1;
        // Asia has no entities, so with it selected the detail manager has no current row.
        Assert.Null(form.DetailBindingManager.Current);
        form.BindingManager.Position = 0;
        Confirm(form.DetailBindingManager, Edit, "Lyon");
        Assert.Equal("Edited", form.DetailBindingManager["Kind"]);
        Confirm(form.DetailBindingManager, Delete);
        Assert.Null(form.DetailBindingManager.Current);
    }

    [Fact]
    public void FailedSave()
    {
        ((DataTable)form.BindingManager.DataSource).Columns.Remove("Kind");
        // The Kind column is dropped from the bound copy first, so this save is expected to fail
        // and the caption to end with the label that BusinessRelation reports for a failing master
        // add.
        Confirm(form.BindingManager, Add, "World");
        Assert.EndsWith(" in Master Add", form.Caption);
    }
}
