/*
 * Builds the header, content and footer views for the order page's popups as nested template
 * classes, each returning a view from LoadDataTemplate. Plain message views come from
 * CreateMessageLayout, which styles its label through FindResource. FindResource checks the parent
 * values' resources before the application's. Other templates hand off to page members or to
 * DataTemplates stored in the page's resources.
 */
using talreZa.Commerce.Mobile.App.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class OrderPage : ContentPage
    {
        /// <summary>
        /// Checks parent values in array order and returns the match from the first VisualElement
        /// whose own Resources hold the key. Entries that are not VisualElements are skipped, and
        /// application resources are searched only after all parents.
        /// </summary>
        private static object FindResource(object[] parentValues, string key)
        {
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null
                        && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
            }

            // Reached when parentValues is null or empty, or when no parent holds the key.
            var application = Application.Current;
            if (application != null && application.Resources != null
                && application.Resources.TryGetValue(key, out var applicationValue))
            {
                return applicationValue;
            }

            // A missing key is a hard failure, so an unknown style key makes the template throw
            // instead of showing an unstyled label.
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }

        /// <summary>
        /// Builds one star row and three columns: 5-unit gutters on each side and a star column
        /// between them. The label therefore gets the full width minus 10 units, left-aligned
        /// inside the stack in column 1.
        /// </summary>
        private static Grid CreateMessageLayout(object[] parentValues, string text, string styleKey)
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(stack, 1);

            var label = new Label
            {
                Text = text
            };
            // The cast throws if the resource found under styleKey is not a Style.
            label.Style = (Style)FindResource(parentValues, styleKey);

            stack.Children.Add(label);
            grid.Children.Add(stack);
            return grid;
        }

        private sealed partial class RemoveCartItemHeaderTemplate
        {
            internal object LoadDataTemplate()
            {
                return CreateMessageLayout(parentValues, "Confirm", "LabelUpgradeAppTitle");
            }
        }

        private sealed class RemoveCartItemContentTemplate
        {
            internal object[] parentValues;
            internal OrderPage root;

            internal object LoadDataTemplate()
            {
                return CreateMessageLayout(
                    parentValues,
                    "If you cancel without updating this product. It will be removed from the cart. Do you want to continue?",
                    "LabelUpgradeApp");
            }
        }

        private sealed partial class WarningHeaderTemplate
        {
            internal object[] parentValues;
            internal OrderPage root;

            internal object LoadDataTemplate()
            {
                // The text is null because the TitleWarning binding on the next line supplies the
                // title.
                var grid = CreateMessageLayout(parentValues, null, "LabelUpgradeAppTitle");
                ((Label)((StackLayout)grid.Children[0]).Children[0]).SetBinding(Label.TextProperty, "TitleWarning");
                return grid;
            }
        }

        private sealed class WarningContentTemplate
        {
            internal object[] parentValues;
            internal OrderPage root;

            internal object LoadDataTemplate() => root.LoadWarningTemplate();
        }

        private sealed class RemoveCartItemFooterTemplate
        {
            internal object[] parentValues;
            internal OrderPage root;

            /// <summary>
            /// Unlike FindResource, this reads only the page's own dictionary, with no parent or
            /// application fallback.
            /// </summary>
            internal object LoadDataTemplate() => ((DataTemplate)root.Resources["DataTemplate_CartItemDelete"]).CreateContent();
        }

        private sealed class LoadingContentTemplate
        {
            internal object[] parentValues;
            internal OrderPage root;

            /// <summary>
            /// CreateContent builds a new view on each call, so repeated loads never share one
            /// instance.
            /// </summary>
            internal object LoadDataTemplate() => ((DataTemplate)root.Resources["LoadDataTemplate"]).CreateContent();
        }

        private sealed class CartLoadingContentTemplate
        {
            internal object[] parentValues;
            internal OrderPage root;

            internal object LoadDataTemplate() => root.CreateCartBusyIndicatorTemplate().CreateContent();
        }
    }
}
