/*
 * Builds an edit form over InputValue by reflection, with one labelled block for each property
 * that qualifies. Each edit is written straight back into InputValue before InputValueChanged is
 * raised. A property named by a Reference becomes a select whose option values are list indexes.
 * Every other property becomes a text or number input, and its text is converted with the
 * invariant culture.
 */
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AlrivelComponents.Scaffolding;

/// <summary>An input for each public number or text property of T not in IgnoredProperties; a property named by a
/// Reference is chosen from the Reference's values. Every edit raises InputValueChanged; a number its property cannot hold is
/// rejected and the input shows the kept value again.</summary>
public class Scaffolder<T> : ComponentBase
{
    /// <summary>The values a property (Id = its name) is chosen from.</summary>
    public class Reference
    {
        public string Id { get; set; }
        public IEnumerable<Input> Values { get; set; }
    }

    /// <summary>One value to choose, with the name shown for it.</summary>
    public class Input
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    [Parameter] public T InputValue { get; set; }
    [Parameter] public EventCallback<T> InputValueChanged { get; set; }
    /// <summary>
    /// Compared with property names exactly as written; null ignores nothing.
    /// </summary>
    [Parameter] public IEnumerable<string> IgnoredProperties { get; set; }
    /// <summary>
    /// If two references share an Id, only the first one is used.
    /// </summary>
    [Parameter] public IEnumerable<Reference> References { get; set; }
    [Parameter] public string CssClass { get; set; }

    /// <summary>
    /// Writes the value into InputValue by reflection and then raises InputValueChanged with
    /// InputValue, so each edit goes out as soon as it is made.
    /// </summary>
    private async Task Set(PropertyInfo property, object value)
    {
        property.SetValue(InputValue, value);
        await InputValueChanged.InvokeAsync(InputValue);
    }

    /// <summary>
    /// Empty text gives the type's default, such as 0 for int or null for string. Other text is
    /// converted with the invariant culture, so "3.5" into an int throws FormatException and "300"
    /// into a byte throws OverflowException; the input's handler catches both.
    /// </summary>
    private static object Parse(string text, Type type) =>
        string.IsNullOrEmpty(text) ? (type.IsValueType ? Activator.CreateInstance(type) : null)
        : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (InputValue is null) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        foreach (var p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Read-only properties are skipped because Set has to write to them.
            if (!p.CanWrite || IgnoredProperties?.Contains(p.Name) == true) continue;
            var type = p.PropertyType;
            var code = Type.GetTypeCode(type);
            // The range SByte through Decimal covers the integer and floating-point codes, so
            // Char, Boolean and DateTime are outside it and are dropped by the next check unless a
            // Reference names them.
            var numeric = code >= TypeCode.SByte && code <= TypeCode.Decimal;
            var reference = References?.FirstOrDefault(r => r.Id == p.Name);
            if (reference is null && !numeric && code != TypeCode.String) continue;
            var value = p.GetValue(InputValue);

            builder.OpenElement(2, "div");
            // Keys each block by property name, so the diff matches blocks by property rather than
            // by position when the set of shown properties changes.
            builder.SetKey(p.Name);
            builder.AddAttribute(3, "class", CssClass);
            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", "form-label");
            // Puts a space before each inner capital letter, so "DueDate" becomes "Due Date".
            builder.AddContent(6, Regex.Replace(p.Name, "\\B([A-Z])", " $1"));
            builder.CloseElement();
            if (reference is not null)
            {
                // Listed once, so the indexes written as option values match the list the handler
                // indexes into.
                var options = reference.Values.ToList();
                builder.OpenElement(7, "select");
                builder.AddAttribute(8, "class", "form-select");
                // A value that does not parse, such as the empty first option, sets nothing; an
                // index sets that option's Value.
                builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    int.TryParse(e.Value?.ToString(), out var i) ? Set(p, options[i].Value) : Task.CompletedTask));
                builder.AddMarkupContent(10, "<option value=\"\">-- choose --</option>");
                for (var i = 0; i < options.Count; i++)
                {
                    builder.OpenElement(11, "option");
                    builder.AddAttribute(12, "value", i.ToString());
                    builder.AddAttribute(13, "selected", Equals(options[i].Value, value));
                    builder.AddContent(14, options[i].Name);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(20, "input");
                builder.AddAttribute(21, "type", numeric ? "number" : "text");
                builder.AddAttribute(22, "class", "form-control");
                // Formatted with the invariant culture, as Parse reads it, so a decimal shows as
                // "2.5" whatever the UI culture is.
                builder.AddAttribute(23, "value", Convert.ToString(value, CultureInfo.InvariantCulture));
                // Lets the browser accept fractions, which its default step of 1 would mark as
                // invalid.
                if (numeric) builder.AddAttribute(24, "step", "any");
                builder.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    try { return Set(p, Parse(e.Value?.ToString(), type)); }
                    catch (Exception x) when (x is FormatException or OverflowException) { return Task.CompletedTask; }
                }));
                // Records the browser's typed value on change, so after a rejected edit the next
                // render differs from that value and writes the kept value back.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
