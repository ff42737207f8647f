using System;

namespace DrareNo.SETLINE2
{
  /// <summary>
  /// Raised when the device found is not of a type the driver handles; it says so in the
  /// translated words the front end uses for another model.
  /// </summary>
  public class UnsupportedDeviceException : Exception
  {
    public UnsupportedDeviceException()
      : base(TRANSLATIONS.Trad.GetString("IXL_MODEL_MISMATCH"))
    {
    }
  }
}
