using System;

namespace DrareNo.SETLINE2
{
  /// <summary>
  /// Raised when the device found is not of a type the driver handles.
  /// </summary>
  public class UnsupportedDeviceException : Exception
  {
  }
}
