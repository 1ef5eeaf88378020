/*
 * Marks an assembly, repeatable; the constructor stores nothing it receives.
 */
using System;
namespace vc.cppcli.attributes.be {
[AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple=true)]
class CppInlineNamespaceAttribute : Attribute { public CppInlineNamespaceAttribute(String attr_name) { } }
}
