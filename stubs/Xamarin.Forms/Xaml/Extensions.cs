// Stand-in for Xamarin.Forms.Xaml's public loading API: finds a class's embedded XAML and loads it at run time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var id = callingType.Assembly.GetCustomAttributes<XamlResourceIdAttribute>().First(a => a.Type == callingType);
            return view.LoadFromXaml(GetXamlResource(callingType.Assembly, id.ResourceId));
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlBuilder(view).Load(XDocument.Parse(xaml, LoadOptions.SetLineInfo).Root);
            return view;
        }

        public static string GetXamlResource(Assembly assembly, string path)
        {
            path = path.Replace('\\', '/');
            var names = assembly.GetManifestResourceNames();
            var name = names.FirstOrDefault(n => n == path) ?? names.FirstOrDefault(n => n.EndsWith("/" + path))
                ?? throw new ArgumentException("No XAML resource " + path);
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public XamlResourceIdAttribute(string resourceId, string path, Type type)
        {
            ResourceId = resourceId;
            Path = path;
            Type = type;
        }

        public string ResourceId { get; }

        public string Path { get; }

        public Type Type { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
