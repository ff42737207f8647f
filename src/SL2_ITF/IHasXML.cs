/*
 * Declares file export and import, variants taking a StreamWriter or XmlReader, and a finalizing
 * call.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace SL2_ITF
{
  public interface IHasXML
  {
    void Export(String dstFile);
    void ToXML(String dstFile, StreamWriter output);
    void Import(String srcFile);
    void FromXML(String srcFile, XmlReader input);
    void FinalizeXML();
  }
}
