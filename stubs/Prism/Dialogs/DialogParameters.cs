// Stand-in for Prism's DialogParameters: values by case-sensitive key, filled by collection initializers.
using System.Collections;

namespace Prism.Services.Dialogs;

public class DialogParameters : IDialogParameters, IEnumerable<KeyValuePair<string, object>>
{
    private readonly Dictionary<string, object> _values = new();

    public void Add(string key, object value) => _values.Add(key, value);

    public T GetValue<T>(string key) => _values.TryGetValue(key, out var value) ? (T)value : default!;

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
