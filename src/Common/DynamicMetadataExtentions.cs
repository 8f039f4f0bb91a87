/*
 * Helpers that turn reflected property values into JSON nodes, serialise objects with one fixed
 * camelCase option set, read a single attribute from a type and compare values for change
 * detection. The equality helpers all answer false when either side is null, except
 * InnerValueEqualsNull, which is true only when both are null, so the two kinds can be combined to
 * cover each null case.
 */
using System.Dynamic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Common
{
    public static class DynamicMetadataExtentions
    {
        /// <summary>
        /// Returns null for property types not handled below and when a nullable property holds
        /// null; an int? property holding 5 gives the JSON value 5, and one holding null gives
        /// null.
        /// </summary>
        public static System.Text.Json.Nodes.JsonValue InnerNullableValueJsonObject(this PropertyInfo propertyInfo, object value)
        {
            var underlyingType = Nullable.GetUnderlyingType(propertyInfo.PropertyType);
            if (underlyingType is not null)
            {
                var propType = Type.GetTypeCode(underlyingType);

                switch (propType)
                {
                    case TypeCode.Int32:
                        return (value as int?) switch
                        {
                            { } v => System.Text.Json.Nodes.JsonValue.Create(v),
                            _ => null,
                        };
                    case TypeCode.Double:
                        return (value as double?) switch
                        {
                            { } v => System.Text.Json.Nodes.JsonValue.Create(v),
                            _ => null,
                        };
                    case TypeCode.Boolean:
                        return (value as bool?) switch
                        {
                            { } v => System.Text.Json.Nodes.JsonValue.Create(v),
                            _ => null,
                        };
                    case TypeCode.String:
                        return (value as string) switch
                        {
                            { } v => System.Text.Json.Nodes.JsonValue.Create(v),
                            _ => null,
                        };
                    case TypeCode.Object:
                        if (underlyingType.IsEnum)
                        {
                            var t = propertyInfo.GetMethod?.ReturnType;

                            if (t is not null)
                            {
                                if (t.IsAssignableTo(typeof(IValueComparable)))
                                {
                                    var id = (int?)t.GetProperty(nameof(IValueComparable.Id),propertyInfo.PropertyType)?.GetValue(value);
                                    if (id is not null)
                                    {
                                        return System.Text.Json.Nodes.JsonValue.Create(id.Value);
                                    }
                                    else
                                    {
                                        //IDなし
                                        return System.Text.Json.Nodes.JsonValue.Create((int)value);
                                    }
                                }
                                else
                                {
                                    return System.Text.Json.Nodes.JsonValue.Create((int)value);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // Type.GetTypeCode of a Nullable<T> is Object, so nullable properties not returned for
            // above end at the final null; only plain types match here.
            switch (Type.GetTypeCode(propertyInfo.PropertyType))
            {
                case TypeCode.Int32:
                    // Each cast needs value to be non-null and boxed as exactly the property's
                    // type.
                    return System.Text.Json.Nodes.JsonValue.Create((int)value);
                case TypeCode.Double:
                    return System.Text.Json.Nodes.JsonValue.Create((double)value);
                case TypeCode.Boolean:
                    return System.Text.Json.Nodes.JsonValue.Create((bool)value);
                case TypeCode.String:
                    return System.Text.Json.Nodes.JsonValue.Create((string)value);
                default:
                    break;
            }

            return null;
        }


        /// <summary>
        /// Round-trips through JSON text; with System.Text.Json, Deserialize&lt;dynamic&gt; yields
        /// a boxed JsonElement parsed from that text.
        /// </summary>
        public static dynamic? InnerJsonElementToDynamiceObject(this JsonElement val)
        {
            var str = JsonSerializer.Serialize(val);
            return JsonSerializer.Deserialize<dynamic>(str);
        }

        /// <summary>
        /// Serialises with the PreSerialize options and parses the text back, so the resulting
        /// JsonElement has camelCase names and only the settable members of inst.
        /// </summary>
        public static object? SerializeJson(this object inst)
        {
            var str = PreSerialize(inst);
            return JsonSerializer.Deserialize<dynamic>(str);
        }
        internal static string? PreSerialize(object target)
        {
            // IgnoreCycles writes null where an object would repeat, named literals let NaN and
            // Infinity out as strings, read-only members are skipped, and names and dictionary
            // keys become camelCase, so FrameRate is written as frameRate.
            var options = new JsonSerializerOptions { ReferenceHandler = ReferenceHandler.IgnoreCycles ,NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals, Converters = { new JsonNumberConverter() }, ReadCommentHandling = JsonCommentHandling.Skip, IgnoreReadOnlyFields = true, IgnoreReadOnlyProperties = true, WriteIndented= false,DictionaryKeyPolicy = JsonNamingPolicy.CamelCase, PropertyNamingPolicy = JsonNamingPolicy.CamelCase,PropertyNameCaseInsensitive = true};
            return JsonSerializer.Serialize(target, options);
        }

        /// <summary>
        /// Returns the attribute only when exactly one T is found, inherited ones included; none,
        /// several or a null type give null.
        /// </summary>
        public static T? InnerGetAttribute<T>(this Type? type) where T : System.Attribute
        {
            return type switch
            {
                Type t => Attribute.GetCustomAttributes(t, typeof(T), true) switch
                {
                    [var h] => h as T,
                    _ => null,
                },
                _ => null,
            };
        }

        /// <summary>
        /// True only when both lists are non-null and match pairwise in order; two null lists give
        /// false, two empty lists give true.
        /// </summary>
        static internal bool InnerValueEquals<T>(List<T>? now, List<T>? next) where T : IValueComparable
        {
            {
                if (now is List<T> nvl && next is List<T> nxl
                    && Is2ListElementSame(nvl, nxl)
                    )
                {
                    return true;
                }

                return false;
            }
        }

        static private bool Is2ListElementSame<T>(List<T> now, List<T> next) where T : IValueComparable
        {
            // Lengths must match; Zip then pairs elements by position and the loop stops at the
            // first mismatch, so [a, b] against [b, a] needs both a.ValueEquals(b) and
            // b.ValueEquals(a).
            if (now.Count == next.Count)
            {
                foreach (var item in now.Zip(next, (f, s) => (f, s)))
                {
                    if (!item.f.ValueEquals(item.s))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the runtime type's Equals, so boxed numbers of the same value match; null on either
        /// side gives false.
        /// </summary>
        static internal bool InnerValueEqualsObject(object? now, object? next)
        {
            {
                if (now is object obj && next is object nxt
                    && obj.Equals(nxt)
                    )
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// If next implements IValueComparable its ValueEqualsObject decides; otherwise == on
        /// object operands compares references, so two separately boxed 3s count as different.
        /// </summary>
        static internal bool InnerValueEquals(object? now, object? next)
        {
            {
                if (now is object obj && next is object nxt
                    && nxt switch
                    {
                        IValueComparable v => v.ValueEqualsObject(obj),
                        _ => now == next,
                    }
                    )
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// next compares itself against now, so the argument order matters if ValueEquals is not
        /// symmetric.
        /// </summary>
        static internal bool InnerValueEqualsNullable<T>(T? now, T? next) where T : IValueComparable
        {
            if (now is T nvl && next is T nxl && nxl.ValueEquals(nvl))
            {
                return true;
            }

            return false;
        }

        static internal bool InnerValueEqualsNull(IValueComparable? now, IValueComparable? next)
        {
            if (now is null && next is null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 3 and 3 give true; null and null give false, unlike InnerValueEqualsNull.
        /// </summary>
        static internal bool InnerValueEqualsNullableValue<T>(T? now, T? next) where T : struct
        {
            if (now is T nvt && next is T nxt && nxt.Equals(nvt))
            {
                return true;
            }

            return false;
        }


    }
}
