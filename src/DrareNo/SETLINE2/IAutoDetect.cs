using System;
using System.Collections.Generic;

namespace DrareNo.SETLINE2
{
  public interface IAutoDetect
  {
    // Detection must never open ports exclusively
    // On AutoDetect1() a driver must
    //    * Adds as many unconnected (i.e. they don't have a pipe) devices as possible.
    //           Cross-detection between drivers is handled through the equipment class
    //    * Throws an exception for each unexpected error that happens during detection 
    void AutoDetect1Helper(List
    <InteractiveObject> newObjects, List<Exception> exceptions);
    /// <summary>
    /// Second detection pass, given a stream type, a list to fill and driver-specific options.
    /// </summary>
    void AutoDetect2Helper(Type typeOfStream, List<InteractiveObject> list, Object options);
  }
}
