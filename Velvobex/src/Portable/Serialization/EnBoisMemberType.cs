/*
 * Kinds of member the serializer handles: object, property or field.
 */
using System;

namespace Velvobex.Portable.Serialization;

 enum EnBoisMemberType
{
    Object,
    Property,
    Field,
}
