/*
 * Appends XML text to one shared StringBuilder. XMLBuilderNode writes an opening tag when created
 * and the closing tag on Dispose, so using blocks nest elements, while XMLBuilderValue writes a
 * one-line element.
 */
using System;
using System.Text;
using UnityEngine;


public class XMLBuilder
{
  public StringBuilder stringBuilder;

  public XMLBuilder()
  {
    stringBuilder = new StringBuilder();
  }
}

public class XMLBuilderNode : IDisposable
{

  private XMLBuilder mXMLBuilder;
  private string mNodeName;

  public XMLBuilderNode(XMLBuilder xb, string nodeName)
  {
    mXMLBuilder = xb;
    mNodeName = nodeName;
    xb.stringBuilder.AppendFormat("<{0}>\r\n", nodeName);
  }

  /// <summary>
  /// Tags only nest correctly if nodes are disposed in the reverse order of their creation, which
  /// using blocks guarantee.
  /// </summary>
  public void Dispose()
  {
    mXMLBuilder.stringBuilder.AppendFormat("</{0}>\r\n", mNodeName);
  }
}

public static class XMLBuilderValue
{

  public static void Write(XMLBuilder xb, string valueName, string valueValue)
  {
    xb.stringBuilder.AppendFormat("<{0}>{1}</{0}>\r\n", valueName, valueValue);
  }

}
