/// <summary>
/// Named ids of the system orders that COPanelList.CheckSystemOrderList handles.
/// </summary>
public enum SystemOrder
{
    updateString0 = 2,
    openInfoPanel0 = 6,
    updateShowInfoPanel = 21,
    updateHideInfoPanel = 22,
    closeInfoPanel = 31,
    updateString0TimeScale = 42,
    probStageClear = 51
}
