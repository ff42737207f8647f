/*
 * Delegate type for ScriptEditor events whose only argument is the sending editor.
 */
namespace DrareNo.SETLINE2
{
  public delegate void ScriptEditorEventHandler(ScriptEditor sender);
}
