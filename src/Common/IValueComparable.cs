/*
 * A settings class whose values can be compared with another object's, apart from identity.
 */
namespace RoleSettingApp.Common
{
    public interface IValueComparable
    {
        bool ValueEquals(object? obj);

        bool ValueEqualsObject(object? obj) => ValueEquals(obj);

        /// <summary>
        /// The id of an item of a list, where the implementer has none of its own.
        /// </summary>
        int? Id => null;
    }
}
