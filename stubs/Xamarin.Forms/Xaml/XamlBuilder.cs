// Stand-in for Xamarin.Forms.Xaml's XAML reader: builds the object tree of a XAML document at run time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    internal class XamlBuilder
    {
        private const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        private const string Forms = "http://xamarin.com/schemas/2014/forms";
        private const BindingFlags Static = BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly;
        private const BindingFlags Instance = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private readonly object _root;
        private readonly List<object> _stack;
        private readonly List<INameScope> _scopes;
        private XElement _at;

        public XamlBuilder(object root, List<object> stack = null, List<INameScope> scopes = null)
        {
            _root = root;
            _stack = stack ?? new List<object>();
            _scopes = scopes ?? new List<INameScope>();
        }

        public void Load(XElement e)
        {
            var bo = _root as BindableObject;
            var scope = bo == null ? null : NameScope.GetNameScope(bo);
            if (scope == null)
            {
                scope = new NameScope();
                if (bo != null)
                {
                    NameScope.SetNameScope(bo, scope);
                }
            }
            _scopes.Add(scope);
            Guard(() => Fill(_root, e));
        }

        private T Guard<T>(Func<T> f)
        {
            try
            {
                return f();
            }
            catch (Exception ex) when (!(ex is XamlParseException))
            {
                var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                throw new XamlParseException($"{inner.Message} (XAML line {((IXmlLineInfo)_at)?.LineNumber}, <{_at?.Name.LocalName}>)", inner);
            }
        }

        private object Create(XElement e)
        {
            _at = e;
            if (e.Name == XName.Get("Array", X))
            {
                var items = e.Elements().Select(Create).ToArray();
                var array = Array.CreateInstance((Type)Value((string)e.Attribute("Type"), e), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            var t = Resolve(e.Name.Namespace, e.Name.LocalName);
            if (t == typeof(DataTemplate))
            {
                return Template(e);
            }
            if (t.IsValueType || t == typeof(string))
            {
                return Convert(e.Value.Trim(), t, null);
            }
            // Setters are built only from the Property and Value attributes, and the target type
            // is always taken from an enclosing Style, so a Setter.Value property element or a
            // Setter inside a trigger is not handled here; Xamarin.Forms supports both.
            if (t == typeof(Setter))
            {
                var bp = Bindable(((Style)_stack.Last()).TargetType, (string)e.Attribute("Property"));
                return new Setter { Property = bp, Value = Convert(Value((string)e.Attribute("Value"), e), bp.ReturnType, null) };
            }
            // Objects are created only through their public parameterless constructor, and
            // x:Arguments, x:FactoryMethod and x:TypeArguments are passed over (x-namespace
            // children and attributes are filtered out in Fill), whereas Xamarin.Forms can
            // construct objects from those directives.
            var o = Fill(Activator.CreateInstance(t), e);
            // Markup extensions receive a null service provider in this stub, while Xamarin.Forms
            // passes one that supplies the target object and property and a type resolver, so an
            // extension that queries its service provider behaves differently here.
            return o is IMarkupExtension m ? m.ProvideValue(null) : o;
        }

        private object Fill(object o, XElement e)
        {
            _stack.Add(o);
            var name = (string)e.Attribute(XName.Get("Name", X));
            if (name != null)
            {
                _scopes[0].RegisterName(name, o);
                if (o is Element element)
                {
                    element.StyleId = name;
                }
            }
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None))
            {
                _at = e;
                var n = a.Name.LocalName;
                var dot = n.IndexOf('.');
                Assign(o, dot < 0 ? null : Resolve(e.GetDefaultNamespace(), n.Substring(0, dot)), n.Substring(dot + 1), Value(a.Value, e));
            }
            foreach (var c in e.Elements().Where(c => c.Name.Namespace != X))
            {
                var n = c.Name.LocalName;
                var dot = n.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(o, c);
                    continue;
                }
                var owner = Resolve(c.Name.Namespace, n.Substring(0, dot));
                foreach (var child in c.Elements())
                {
                    Assign(o, owner.IsInstanceOfType(o) ? null : owner, n.Substring(dot + 1), Create(child), child);
                }
            }
            _stack.RemoveAt(_stack.Count - 1);
            return o;
        }

        private void AddContent(object o, XElement c)
        {
            var v = Create(c);
            var cp = o.GetType().GetCustomAttribute<ContentPropertyAttribute>(true) ?? (o is Layout ? new ContentPropertyAttribute("Children") : null);
            if (o is ResourceDictionary rd)
            {
                AddResource(rd, c, v);
            }
            else if (cp == null)
            {
                ((IList)o).Add(v);
            }
            else
            {
                Assign(o, null, cp.Name, v, c);
            }
        }

        private static void AddResource(ResourceDictionary rd, XElement c, object v)
        {
            var key = (string)c.Attribute(XName.Get("Key", X));
            if (key != null)
            {
                rd.Add(key, v);
            }
            else if (v is ResourceDictionary merged)
            {
                rd.MergedDictionaries.Add(merged);
            }
            else
            {
                rd.Add((Style)v);
            }
        }

        private void Assign(object o, Type owner, string name, object v, XElement source = null)
        {
            var t = owner ?? o.GetType();
            var ev = owner == null ? Walk(t, x => x.GetEvent(name, Instance)) : null;
            if (ev != null)
            {
                var method = Walk(_root.GetType(), x => x.GetMethod((string)v, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
                ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, _root, method));
                return;
            }
            var bp = Bindable(t, name);
            var prop = owner == null ? Walk(t, x => x.GetProperty(name, Instance)) : null;
            var type = prop?.PropertyType ?? bp?.ReturnType ?? throw new InvalidOperationException($"No property {name} on {t.Name}");
            if (v is BindingBase binding && bp != null)
            {
                ((BindableObject)o).SetBinding(bp, binding);
                return;
            }
            if (v != null && !(v is string) && !type.IsInstanceOfType(v))
            {
                var list = prop != null ? prop.GetValue(o) : ((BindableObject)o).GetValue(bp);
                if (list is ResourceDictionary rd)
                {
                    AddResource(rd, source, v);
                    return;
                }
                var add = list?.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(v));
                if (add != null)
                {
                    add.Invoke(list, new[] { v });
                    return;
                }
            }
            v = Convert(v, type, prop);
            if (bp != null)
            {
                ((BindableObject)o).SetValue(bp, v);
            }
            else
            {
                prop.SetValue(o, v);
            }
        }

        private object Value(string s, XElement e)
        {
            if (s == null || !s.StartsWith("{"))
            {
                return s;
            }
            return s.StartsWith("{}") ? s.Substring(2) : Markup(s, e);
        }

        private object Markup(string s, XElement e)
        {
            var body = s.Substring(1, s.LastIndexOf('}') - 1).Trim();
            var sp = body.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
            var name = sp < 0 ? body : body.Substring(0, sp);
            var pos = new List<string>();
            var named = new Dictionary<string, string>();
            foreach (var arg in Split(sp < 0 ? "" : body.Substring(sp + 1)))
            {
                var eq = arg.IndexOf('=');
                var brace = arg.IndexOfAny(new[] { '{', '\'' });
                if (eq > 0 && (brace < 0 || eq < brace))
                {
                    named[arg.Substring(0, eq).Trim()] = arg.Substring(eq + 1).Trim();
                }
                else
                {
                    pos.Add(arg);
                }
            }
            string Arg(string key) => pos.Count > 0 ? pos[0] : named[key];
            var colon = name.IndexOf(':');
            var ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(name.Substring(0, colon));
            var local = name.Substring(colon + 1);
            if (ns == X || ns == Forms)
            {
                switch (local)
                {
                    case "Null":
                        return null;
                    case "Reference":
                        return _scopes.Select(scope => scope.FindByName(Arg("Name"))).FirstOrDefault(o => o != null)
                            ?? throw new InvalidOperationException("No element named " + Arg("Name"));
                    case "StaticResource":
                        return FindResource(Arg("Key"));
                    case "Type":
                        return Resolve(e, Arg("TypeName"));
                    case "Static":
                        var member = Arg("Member");
                        var dot = member.LastIndexOf('.');
                        var owner = Resolve(e, member.Substring(0, dot));
                        member = member.Substring(dot + 1);
                        return Walk(owner, x => x.GetField(member, Static))?.GetValue(null) ?? Walk(owner, x => x.GetProperty(member, Static)).GetValue(null);
                    case "Binding":
                        var binding = new Binding();
                        if (pos.Count > 0)
                        {
                            binding.Path = pos[0];
                        }
                        SetNamed(binding, named, e);
                        return binding;
                }
            }
            var ext = Activator.CreateInstance(TryResolve(ns, local + "Extension") ?? Resolve(ns, local), pos.ToArray());
            SetNamed(ext, named, e);
            // The null service provider applies here as well, so a custom extension that reads the
            // target object, target property or type resolver from its service provider gets
            // nothing in this stub, unlike in Xamarin.Forms.
            return ((IMarkupExtension)ext).ProvideValue(null);
        }

        private void SetNamed(object o, Dictionary<string, string> named, XElement e)
        {
            foreach (var pair in named)
            {
                var prop = Walk(o.GetType(), x => x.GetProperty(pair.Key, Instance));
                var v = pair.Value.StartsWith("'") ? pair.Value.Substring(1, pair.Value.Length - 2) : Value(pair.Value, e);
                prop.SetValue(o, Convert(v, prop.PropertyType, prop));
            }
        }

        private static IEnumerable<string> Split(string s)
        {
            var depth = 0;
            var start = 0;
            var quote = false;
            for (var i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ',' && depth == 0 && !quote))
                {
                    var part = s.Substring(start, i - start).Trim();
                    if (part.Length > 0)
                    {
                        yield return part;
                    }
                    start = i + 1;
                }
                else if (s[i] == '\'')
                {
                    quote = !quote;
                }
                else if (!quote)
                {
                    depth += s[i] == '{' ? 1 : s[i] == '}' ? -1 : 0;
                }
            }
        }

        private object FindResource(string key)
        {
            var owners = _stack.AsEnumerable().Reverse().ToList();
            for (var el = (_root as Element)?.Parent; el != null; el = el.Parent)
            {
                owners.Add(el);
            }
            owners.Add(Application.Current);
            foreach (var o in owners)
            {
                var rd = o as ResourceDictionary ?? (o as Element)?.OwnResources;
                if (rd != null && rd.TryGetValue(key, out var v))
                {
                    return v;
                }
            }
            throw new InvalidOperationException("StaticResource not found for key " + key);
        }

        private DataTemplate Template(XElement e)
        {
            var content = e.Elements().First();
            var stack = _stack.ToList();
            return new DataTemplate(() =>
            {
                var scope = new NameScope();
                var builder = new XamlBuilder(_root, stack.ToList(), new INameScope[] { scope }.Concat(_scopes).ToList());
                var o = builder.Guard(() => builder.Create(content));
                if (o is BindableObject bo)
                {
                    NameScope.SetNameScope(bo, scope);
                }
                return o;
            });
        }

        private object Convert(object v, Type t, MemberInfo member)
        {
            if (v == null || t.IsInstanceOfType(v))
            {
                return v;
            }
            t = Nullable.GetUnderlyingType(t) ?? t;
            var s = v as string;
            var conv = (member?.GetCustomAttributes(true) ?? new object[0]).Concat(t.GetCustomAttributes(true)).OfType<TypeConverterAttribute>().FirstOrDefault();
            if (s != null && conv != null)
            {
                return ((TypeConverter)Activator.CreateInstance(conv.ConverterType)).ConvertFromInvariantString(s);
            }
            var op = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType.IsInstanceOfType(v));
            if (op != null)
            {
                return op.Invoke(null, new[] { v });
            }
            if (s == null)
            {
                return System.Convert.ChangeType(v, t, Inv);
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, s, true);
            }
            if (t == typeof(Type))
            {
                return Resolve(_at, s);
            }
            var named = Walk(t, x => x.GetField(s, Static)?.GetValue(null) ?? x.GetProperty(s, Static)?.GetValue(null));
            if (t.IsInstanceOfType(named))
            {
                return named;
            }
            if (t == typeof(Color))
            {
                return Color.FromHex(s);
            }
            var parts = s.Split(',');
            var ctor = t.IsPrimitive ? null : t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length && c.GetParameters().All(p => p.ParameterType.IsPrimitive));
            if (ctor != null)
            {
                return ctor.Invoke(ctor.GetParameters().Select((p, i) => System.Convert.ChangeType(parts[i].Trim(), p.ParameterType, Inv)).ToArray());
            }
            return System.Convert.ChangeType(s, t, Inv);
        }

        private static BindableProperty Bindable(Type t, string name)
        {
            return (BindableProperty)Walk(t, x => x.GetField(name + "Property", Static))?.GetValue(null);
        }

        private static T Walk<T>(Type t, Func<Type, T> f) where T : class
        {
            for (; t != null; t = t.BaseType)
            {
                var r = f(t);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        private Type Resolve(XElement e, string qualifiedName)
        {
            var colon = qualifiedName.IndexOf(':');
            return Resolve(colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(qualifiedName.Substring(0, colon)), qualifiedName.Substring(colon + 1));
        }

        private Type Resolve(XNamespace ns, string name)
        {
            return TryResolve(ns, name) ?? throw new InvalidOperationException($"Type {name} not found in {ns}");
        }

        private Type TryResolve(XNamespace ns, string name)
        {
            var n = ns.NamespaceName;
            lock (_types)
            {
                if (!_types.TryGetValue(n + "|" + name, out var t))
                {
                    t = n == X ? Type.GetType("System." + name)
                        : n == Forms ? typeof(BindableObject).Assembly.GetType("Xamarin.Forms." + name)
                        : Find(n.Substring(n.IndexOf(':') + 1).Split(';')[0] + "." + name);
                    _types[n + "|" + name] = t;
                }
                return t;
            }
        }

        private Type Find(string fullName)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            foreach (var a in new[] { _root.GetType().Assembly, Assembly.GetEntryAssembly() }.Where(a => a != null))
            {
                foreach (var r in a.GetReferencedAssemblies())
                {
                    try
                    {
                        assemblies.Add(Assembly.Load(r));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }
    }
}
