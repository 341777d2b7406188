// Stand-in for Silverlight: what Application.LoadComponent does with a component's embedded XAML. It
// builds the root's attributes and content onto the component, creates each element from its XML
// namespace, turns attribute text into the property's type and keeps each x:Name for FindName.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace nsPresentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace nsXaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static void Load(object component, Uri uriResource)
        {
            // "/Assembly;component/path.xaml", embedded under that same name.
            string strUri = uriResource.OriginalString;
            string strAssembly = strUri.Substring(1, strUri.IndexOf(";component/", StringComparison.Ordinal) - 1);
            Assembly asm = component.GetType().Assembly;
            if (asm.GetName().Name != strAssembly)
            {
                asm = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == strAssembly);
            }
            using (Stream stream = asm.GetManifestResourceStream(strUri))
            {
                if (stream == null)
                {
                    throw new IOException("No XAML resource " + strUri + " in " + strAssembly + ".");
                }
                Build(component, XDocument.Load(stream).Root, component as FrameworkElement, asm);
            }
        }

        private static void Build(object target, XElement element, FrameworkElement scope, Assembly asm)
        {
            foreach (XAttribute attr in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attr.Name.Namespace == nsXaml)
                {
                    // Only x:Name is registered for FindName here; a plain Name attribute falls
                    // through to the ordinary property setter below and is not registered, whereas
                    // Silverlight registers Name on a FrameworkElement just as it does x:Name.
                    if (attr.Name.LocalName == "Name" && scope != null)
                    {
                        scope.RegisterName(attr.Value, target);
                        ((FrameworkElement)target).Name = attr.Value;
                    }
                    continue;
                }
                string strName = attr.Name.LocalName;
                int nDot = strName.IndexOf('.');
                // The owner is always looked up in the presentation namespace, whatever the
                // attribute's own namespace, whereas Silverlight resolves the owner through that
                // namespace.
                if (nDot > 0)
                {
                    // An attached property such as Canvas.Left.
                    Type typeOwner = FindType(nsPresentation, strName.Substring(0, nDot), asm);
                    DependencyProperty dp = (DependencyProperty)typeOwner.GetField(strName.Substring(nDot + 1) + "Property").GetValue(null);
                    ((DependencyObject)target).SetValue(dp, ConvertText(attr.Value, dp.m_defaultValue.GetType()));
                    continue;
                }
                PropertyInfo pi = FindProperty(target.GetType(), strName);
                pi.SetValue(target, ConvertText(attr.Value, pi.PropertyType));
            }
            foreach (XElement childElement in element.Elements())
            {
                // Property element syntax such as Grid.RowDefinitions throws here, while
                // Silverlight accepts it.
                if (childElement.Name.LocalName.Contains('.'))
                {
                    throw new NotSupportedException("Property element " + childElement.Name.LocalName + " is not supported.");
                }
                UIElement child = (UIElement)Activator.CreateInstance(FindType(childElement.Name.Namespace, childElement.Name.LocalName, asm));
                Build(child, childElement, scope, asm);
                if (target is UserControl)
                {
                    ((UserControl)target).SetContent(child);
                }
                else if (target is ScrollViewer)
                {
                    ((ScrollViewer)target).Content = child;
                }
                else if (target is Panel)
                {
                    ((Panel)target).Children.Add(child);
                }
                else
                {
                    // Only UserControl, ScrollViewer, Panel and their subclasses take children
                    // here, so content under a Border or a Button throws, whereas Silverlight
                    // fills each type's content property.
                    throw new NotSupportedException(target.GetType().Name + " takes no content.");
                }
            }
        }

        private static Type FindType(XNamespace ns, string strName, Assembly asm)
        {
            Type type = null;
            if (ns == nsPresentation)
            {
                Assembly asmStandIn = typeof(UIElement).Assembly;
                type = new[] { "System.Windows.Controls.", "System.Windows.Shapes.", "System.Windows." }
                    .Select(strNamespace => asmStandIn.GetType(strNamespace + strName))
                    .FirstOrDefault(t => t != null);
            }
            else if (ns.NamespaceName.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string[] parts = ns.NamespaceName.Substring("clr-namespace:".Length).Split(';');
                if (parts.Length > 1 && parts[1].StartsWith("assembly=", StringComparison.Ordinal))
                {
                    asm = Assembly.Load(parts[1].Substring("assembly=".Length));
                }
                type = asm.GetType(parts[0] + "." + strName);
            }
            if (type == null)
            {
                throw new TypeLoadException("Unknown XAML type " + ns.NamespaceName + ":" + strName + ".");
            }
            return type;
        }

        private static PropertyInfo FindProperty(Type type, string strName)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo pi = t.GetProperty(strName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null && pi.CanWrite)
                {
                    return pi;
                }
            }
            throw new MissingMemberException(type.Name, strName);
        }

        private static object ConvertText(string strText, Type type)
        {
            if (type == typeof(string))
            {
                return strText;
            }
            if (type == typeof(double))
            {
                return strText == "Auto" ? double.NaN : double.Parse(strText, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, strText, true);
            }
            if (type == typeof(Color))
            {
                return ParseColor(strText);
            }
            if (type == typeof(Brush))
            {
                return new SolidColorBrush(ParseColor(strText));
            }
            if (type == typeof(Thickness))
            {
                double[] arrayValue = strText.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return arrayValue.Length == 1 ? new Thickness(arrayValue[0])
                    : arrayValue.Length == 2 ? new Thickness(arrayValue[0], arrayValue[1], arrayValue[0], arrayValue[1])
                    : new Thickness(arrayValue[0], arrayValue[1], arrayValue[2], arrayValue[3]);
            }
            return Convert.ChangeType(strText, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A colour name of Colors, #RRGGBB or #AARRGGBB.
        /// </summary>
        private static Color ParseColor(string strText)
        {
            if (!strText.StartsWith("#", StringComparison.Ordinal))
            {
                return (Color)typeof(Colors).GetProperty(strText).GetValue(null);
            }
            uint nValue = uint.Parse(strText.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            byte a = strText.Length == 7 ? (byte)255 : (byte)(nValue >> 24);
            return Color.FromArgb(a, (byte)(nValue >> 16), (byte)(nValue >> 8), (byte)nValue);
        }
    }
}
