namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The XALIS front panel: automatic menu exit, contrast, tag, the settings of the ULCOS one
    /// under the same title.
    /// </summary>
    public class XalisHmiPanel : UlcosHmiPanel
    {
    }
}
