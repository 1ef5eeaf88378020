/*
 * Repeatable on assemblies only; the constructor keeps no state at all.
 */
using System;
namespace vc.cppcli.attributes.bq {
[AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple=true)]
class CppInlineNamespaceAttribute : Attribute { public CppInlineNamespaceAttribute(String attr_name) { } }
}
