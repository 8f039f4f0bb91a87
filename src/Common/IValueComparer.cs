/*
 * Compares two values of one type by their contents.
 */
namespace RoleSettingApp.Common
{
    public interface IValueComparer<T>
    {
        bool ValueEquals(T? value1, T? value2);
    }
}
