namespace LiftingGear_Windows.Enum
{
    /// <summary>
    /// Category ids that MainWindow's item editor tests. MpiItems is the MPI category (the MPI
    /// tab's TabIndex). The derrick survey's category id stands nowhere in the code: until it is
    /// known, DerrickSurvey matches no category, so derrick items load their photos like the rest.
    /// </summary>
    public enum EquipmentCategory
    {
        DerrickSurvey = -2,
        MpiItems = 2
    }

    /// <summary>
    /// Positions of tabs in ucAddEditItemInspection's tab control.
    /// </summary>
    public enum MpiItemsTabIndex
    {
        MpiItems = 2
    }
}
