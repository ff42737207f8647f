/*
 * Declares a readable and writable InteractiveStream property for implementers.
 */
namespace DrareNo.SETLINE2
{
  public interface IConnection
  {
    InteractiveStream Connection { get; set; }
  }
}
