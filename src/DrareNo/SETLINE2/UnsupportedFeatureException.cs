/*
 * Exception carrying only a caller-supplied message to its base Exception.
 */
using System;

namespace DrareNo.SETLINE2
{
  public class UnsupportedFeatureException  : Exception
  {
    public UnsupportedFeatureException(string message):base(message)
    {

    }
  }
}
