/*
 * Declares two identical internal assembly attributes in separate namespaces; each constructor
 * takes a name string and stores nothing, and AllowMultiple lets an assembly carry the attribute
 * several times.
 */
using System;


namespace vc.cppcli.attributes.aw
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		public CppInlineNamespaceAttribute(string name)
		{
		}
	}
}

namespace vc.cppcli.attributes.az
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		public CppInlineNamespaceAttribute(string name)
		{
		}
	}
}
