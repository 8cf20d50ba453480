// Stand-in for Xbim (entity base and IFC-SPF / ISO 10303-21 writer) written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xbim.Common;
using Xbim.Ifc;

namespace Xbim.Common.Step21
{
    /// <summary>Marks a property as an explicit STEP attribute; attributes are written supertype first, in declaration order.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class A : Attribute
    {
        /// <summary>Optional: an empty list is written as $.</summary>
        public bool Opt { get; set; }
    }

    /// <summary>A defined type (IfcLabel, IfcReal, ...): its underlying value.</summary>
    public interface IStepValue { object Value { get; } }

    /// <summary>Base of every entity: label, model and the STEP attribute list.</summary>
    public abstract class StepEntity : IPersistEntity
    {
        public int EntityLabel { get; private set; }
        public IModel Model { get; private set; }
        internal void Attach(IModel model, int label) { Model = model; EntityLabel = label; }
        /// <summary>Attributes redeclared as derived in this subtype, written as *.</summary>
        protected internal virtual bool IsDerived(string attribute) => false;
        public override string ToString() => "#" + EntityLabel + "=" + GetType().Name.ToUpperInvariant();
    }

    public static class StepWriter
    {
        private static readonly Dictionary<Type, PropertyInfo[]> attributes = new Dictionary<Type, PropertyInfo[]>();

        private static PropertyInfo[] AttributesOf(Type type)
        {
            if (attributes.TryGetValue(type, out var list)) return list;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(StepEntity); t = t.BaseType) chain.Insert(0, t);
            list = chain.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(p => p.IsDefined(typeof(A), false)).OrderBy(p => p.MetadataToken)).ToArray();
            return attributes[type] = list;
        }

        public static string Write(IEnumerable<StepEntity> entities, string fileName, XbimEditorCredentials editor)
        {
            editor = editor ?? new XbimEditorCredentials();
            var sb = new StringBuilder();
            sb.Append("ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION((''),'2;1');\n");
            sb.Append("FILE_NAME(").Append(Str(System.IO.Path.GetFileName(fileName))).Append(',')
              .Append(Str(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture))).Append(",(")
              .Append(Str(((editor.EditorsGivenName ?? "") + " " + (editor.EditorsFamilyName ?? "")).Trim())).Append("),(")
              .Append(Str(editor.EditorsOrganisationName ?? "")).Append("),")
              .Append(Str(editor.ApplicationDevelopersName ?? "")).Append(',')
              .Append(Str(((editor.ApplicationFullName ?? "") + " " + (editor.ApplicationVersion ?? "")).Trim()
                  + (string.IsNullOrEmpty(editor.ApplicationIdentifier) ? "" : " (" + editor.ApplicationIdentifier + ")"))).Append(",'');\n");
            // The schema is always written as IFC4, whatever schema was passed to IfcStore.Create,
            // unlike Xbim, which writes the schema the model was created with.
            sb.Append("FILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n");
            foreach (var e in entities)
            {
                sb.Append('#').Append(e.EntityLabel).Append('=').Append(e.GetType().Name.ToUpperInvariant()).Append('(');
                var first = true;
                foreach (var p in AttributesOf(e.GetType()))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    if (e.IsDerived(p.Name)) sb.Append('*');
                    else Value(sb, p.GetValue(e), p.PropertyType, p.GetCustomAttribute<A>().Opt);
                }
                sb.Append(");\n");
            }
            sb.Append("ENDSEC;\nEND-ISO-10303-21;\n");
            return sb.ToString();
        }

        /// <summary>Writes one value; declared is the type of its slot: a defined type in a select slot is written typed, e.g. IFCLABEL('x').</summary>
        private static void Value(StringBuilder sb, object v, Type declared, bool optional = false)
        {
            declared = Nullable.GetUnderlyingType(declared) ?? declared;
            switch (v)
            {
                case null: sb.Append('$'); break;
                case IPersistEntity e: sb.Append('#').Append(e.EntityLabel); break;
                case IStepValue s:
                    if (s.Value == null) { sb.Append('$'); break; }
                    var typed = declared != v.GetType();
                    if (typed) sb.Append(v.GetType().Name.ToUpperInvariant()).Append('(');
                    Value(sb, s.Value, s.Value.GetType());
                    if (typed) sb.Append(')');
                    break;
                case string str: sb.Append(Str(str)); break;
                case bool b: sb.Append(b ? ".T." : ".F."); break;
                case Enum en: sb.Append('.').Append(en.ToString().ToUpperInvariant()).Append('.'); break;
                case double d: sb.Append(Real(d)); break;
                case float f: sb.Append(Real(f)); break;
                case long _: case int _: sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
                case IEnumerable list:
                    var element = declared.IsGenericType ? declared.GetGenericArguments()[0] : typeof(object);
                    var items = list.Cast<object>().ToList();
                    if (items.Count == 0 && optional) { sb.Append('$'); break; }
                    sb.Append('(');
                    for (var i = 0; i < items.Count; i++) { if (i > 0) sb.Append(','); Value(sb, items[i], element); }
                    sb.Append(')');
                    break;
                default: sb.Append(Str(v.ToString())); break;
            }
        }

        /// <summary>A STEP real: always with a decimal point, e.g. 0., 1.5, 1.E-05.</summary>
        public static string Real(double d)
        {
            var s = d.ToString("R", CultureInfo.InvariantCulture);
            if (s.Contains('.') || s.Contains("N") || s.Contains("∞")) return s;
            var e = s.IndexOf('E');
            return e < 0 ? s + "." : s.Insert(e, ".");
        }

        /// <summary>A STEP string: quotes and backslashes doubled, characters outside printable ASCII as \X2\hhhh\X0\.</summary>
        public static string Str(string s)
        {
            var sb = new StringBuilder("'");
            for (var i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (c == '\'') sb.Append("''");
                else if (c == '\\') sb.Append("\\\\");
                else if (c >= 32 && c < 127) sb.Append(c);
                else
                {
                    sb.Append("\\X2\\");
                    for (; i < s.Length && (s[i] < 32 || s[i] >= 127); i++) sb.Append(((int)s[i]).ToString("X4"));
                    i--;
                    sb.Append("\\X0\\");
                }
            }
            return sb.Append('\'').ToString();
        }
    }
}
