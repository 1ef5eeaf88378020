/*
 * Declares an internal enum of accessor kinds, numbered 0 to 4, in the
 * System.Runtime.CompilerServices namespace.
 */
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    enum UnsafeAccessorKind
    {
        Constructor = 0,
        Method = 1,
        StaticMethod = 2,
        Field = 3,
        StaticField = 4,
    }
}
