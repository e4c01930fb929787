/*
 * A statement that carries a type and a settable Handle object for later use.
 */
using System;
using ElleLix.QuickScript.Model;

namespace ElleLix.QuickScript.Digest
{
  public class TemporaryDeclaration : Statement
  {
    public readonly Type Type;
    public object Handle;

    public TemporaryDeclaration(Type type)
    {
      Type = type;
    }
  }
}
