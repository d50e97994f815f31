/*
 * Builds the member benefits page in code as a three-row grid: a member picker, a two-tab bar, and
 * two content views that share the bottom row. Each content view's visibility is bound to
 * CurrentTabState through the tab-state converter, so only the view matching the chosen tab shows.
 * Tapping a tab sends its TabStateType to TabSelectCommand. CanDisplay, together with whether a
 * field list is empty, decides whether the plan sections appear. Resources must be assigned before
 * any FindResource lookup.
 */
using System;
using RalneNix.AppShell.Components;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models;
using RalneNix.Models.Eligibility;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Benefits
{
    public partial class BenefitsDetailPage : BaseMemberShellPage
    {
        private BenefitsDetailPage BenefitsPage;
        private MemberSelector MemberSelector;
        private ScrollView PlanInfoData;
        private CollectionView CoverageListView;

        /// <summary>
        /// PlanInfoData and CoverageListView are created before their empty-state labels, because
        /// those labels read EmptyRecordsMessage through each view's own BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            BenefitsPage = this;
            if (StyleId == null)
            {
                StyleId = "BenefitsPage";
            }

            Resources = new ResourceDictionary
            {
                { "tabStateTypeConverter", new TabStateTypeConverter() }
            };
            Title = HxResources.CoverageAreaTitle;

            var primaryColor = (Color)FindResource("primaryColor");
            var colorManager = FindResource("ColorManager");
            var tabStateConverter = (IValueConverter)Resources["tabStateTypeConverter"];
            var isNotEmpty = (IValueConverter)FindResource("IsNotEmpty");
            var largeFont = Device.GetNamedSize(NamedSize.Large, typeof(Label));

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 52 },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            // Member picker
            MemberSelector = new MemberSelector
            {
                StyleId = "MemberSelector",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            MemberSelector.SetBinding(MemberSelector.OnMemberSelectedProperty, "OnMemberSelected");
            Grid.SetColumn(MemberSelector, 0);
            Grid.SetRow(MemberSelector, 0);
            rootGrid.Children.Add(MemberSelector);

            // Tab bar
            var tabSeparator = new BoxView { WidthRequest = 2 };
            tabSeparator.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BasicHeadingBackground", source: colorManager));
            FlexLayout.SetBasis(tabSeparator, new FlexBasis(2));

            var tabBar = new FlexLayout
            {
                Direction = FlexDirection.Row,
                Padding = new Thickness(0),
                Children =
                {
                    CreateTab("PLAN INFO", TabStateType.PLANINFO, primaryColor, colorManager),
                    tabSeparator,
                    CreateTab("COVERAGE DETAILS", TabStateType.COVERAGE, primaryColor, colorManager)
                }
            };
            Grid.SetColumn(tabBar, 0);
            Grid.SetRow(tabBar, 1);
            rootGrid.Children.Add(tabBar);

            // Plan info tab
            PlanInfoData = new ScrollView
            {
                StyleId = "PlanInfoData",
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                AutomationId = "BenefitsScroll"
            };
            PlanInfoData.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentTabState", converter: tabStateConverter, converterParameter: TabStateType.PLANINFO));
            Grid.SetColumn(PlanInfoData, 0);
            Grid.SetRow(PlanInfoData, 2);

            var personalInfoSection = CreateFieldSection(HxResources.BenefitsPersonalInfoHeader, "PersonalInfoFields", isNotEmpty, largeFont, CreatePersonalInfoFieldView);
            var planInfoSection = CreateFieldSection(HxResources.BenefitsPlanInfoHeader, "PlanInfoFields", isNotEmpty, largeFont, CreatePlanInfoFieldView);

            var pcpGrid = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 10,
                Padding = (Thickness)FindResource("PagePadding"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) }
                }
            };
            var pcpTrigger = new MultiTrigger(typeof(Grid));
            pcpTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("ShowPCPInfo"), Value = "True" });
            pcpTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("CanDisplay"), Value = "True" });
            pcpTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            pcpGrid.Triggers.Add(pcpTrigger);

            var pcpHeader = new Label
            {
                Text = HxResources.MdsPCPInfoHeader,
                FontAttributes = FontAttributes.Bold,
                FontSize = largeFont,
                Padding = new Thickness(0, 15, 0, 0)
            };
            Grid.SetRow(pcpHeader, 0);
            Grid.SetColumnSpan(pcpHeader, 2);
            pcpGrid.Children.Add(pcpHeader);

            AddPcpRow(pcpGrid, 1, HxResources.MdsPCPName, "CurrentRecord.PCPName");
            AddPcpRow(pcpGrid, 2, HxResources.MdsPCPLocation, "CurrentRecord.PCPLocation");
            AddPcpRow(pcpGrid, 3, HxResources.MdsPCPPhone, "CurrentRecord.PCPPhone");

            var planInfoEmptyLabel = new Label
            {
                AutomationId = "PlanInfoNoData",
                Style = (Style)FindResource("ErrorMessageLabelV2")
            };
            planInfoEmptyLabel.SetBinding(VisualElement.IsVisibleProperty, "CompletedLoading");
            planInfoEmptyLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.EmptyRecordsMessage", source: PlanInfoData));

            PlanInfoData.Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 0, 0, 15),
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0, -25, 0, 0) : new Thickness(0),
                Children =
                {
                    personalInfoSection,
                    planInfoSection,
                    pcpGrid,
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Margin = new Thickness(0, 130, 0, 0),
                        Children = { planInfoEmptyLabel }
                    }
                }
            };
            rootGrid.Children.Add(PlanInfoData);

            // Coverage tab
            CoverageListView = new CollectionView
            {
                StyleId = "CoverageListView",
                IsGrouped = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Header = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 5
                },
                ItemTemplate = new DataTemplate(CreateCoverageItemView)
            };
            CoverageListView.SetBinding(ItemsView.ItemsSourceProperty, "CurrentRecord.CoverageModelGroups");
            CoverageListView.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentTabState", converter: tabStateConverter, converterParameter: TabStateType.COVERAGE));
            Grid.SetColumn(CoverageListView, 0);
            Grid.SetRow(CoverageListView, 2);

            var coverageEmptyLabel = new Label
            {
                AutomationId = "CoverageNoData",
                Style = (Style)FindResource("ErrorMessageLabelV2")
            };
            coverageEmptyLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.EmptyRecordsMessage", source: CoverageListView));

            var coverageEmptyView = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = coverageEmptyLabel
            };
            coverageEmptyView.SetBinding(VisualElement.IsVisibleProperty, "CompletedLoading");
            CoverageListView.EmptyView = coverageEmptyView;
            rootGrid.Children.Add(CoverageListView);

            Content = rootGrid;
        }

        /// <summary>
        /// The underline takes BasicHeadingBackground from the colour manager. While
        /// CurrentTabState equals this tab's value, a DataTrigger repaints it in primaryColor,
        /// which marks the selected tab.
        /// </summary>
        private View CreateTab(string text, TabStateType tabState, Color primaryColor, object colorManager)
        {
            var tapGesture = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                CommandParameter = tabState
            };
            // The command path resolves against the inherited binding context, and
            // CommandParameter carries the TabStateType.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "TabSelectCommand");

            var underline = new BoxView { HeightRequest = 2 };
            underline.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BasicHeadingBackground", source: colorManager));
            var selectedTrigger = new DataTrigger(typeof(BoxView))
            {
                Binding = new Binding("CurrentTabState"),
                Value = tabState
            };
            selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = primaryColor });
            underline.Triggers.Add(selectedTrigger);

            var tab = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new Label
                    {
                        Text = text,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = primaryColor,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 8, 0, 0),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    },
                    underline
                }
            };
            tab.GestureRecognizers.Add(tapGesture);
            // Both tabs start at a basis of 49 and grow by 1, so they split the leftover width
            // equally while the 2-unit separator keeps its width.
            FlexLayout.SetBasis(tab, new FlexBasis(49));
            FlexLayout.SetGrow(tab, 1);
            return tab;
        }

        /// <summary>
        /// The section starts hidden. The multi-trigger shows it only when the list at fieldsPath
        /// converts as not empty and CanDisplay also matches "True". loadItemTemplate builds one
        /// view per field.
        /// </summary>
        private View CreateFieldSection(string header, string fieldsPath, IValueConverter isNotEmpty, double headerFontSize, Func<object> loadItemTemplate)
        {
            var fieldList = new StackLayout();
            fieldList.SetBinding(BindableLayout.ItemsSourceProperty, fieldsPath);
            // Items come from BindableLayout rather than a list view, so every field is laid out
            // inside the parent ScrollView.
            BindableLayout.SetItemTemplate(fieldList, new DataTemplate(loadItemTemplate));

            var section = new StackLayout
            {
                Padding = (Thickness)FindResource("PagePadding"),
                Spacing = 15,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                IsVisible = false,
                Children =
                {
                    new Label
                    {
                        Text = header,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = headerFontSize
                    },
                    fieldList
                }
            };

            var visibleTrigger = new MultiTrigger(typeof(StackLayout));
            visibleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding(fieldsPath, converter: isNotEmpty), Value = "True" });
            visibleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("CanDisplay"), Value = "True" });
            visibleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            section.Triggers.Add(visibleTrigger);

            return section;
        }

        /// <summary>
        /// The caption goes in column 0, which takes 40 of 100 star shares. The bound value goes in
        /// column 1, which takes 60. Row 0 of the PCP grid holds the header, so callers use rows 1
        /// to 3.
        /// </summary>
        private static void AddPcpRow(Grid grid, int row, string caption, string valuePath)
        {
            var captionLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = caption,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(captionLabel, row);
            Grid.SetColumn(captionLabel, 0);
            grid.Children.Add(captionLabel);

            var valueLabel = new Label { VerticalOptions = LayoutOptions.Center };
            valueLabel.SetBinding(Label.TextProperty, valuePath);
            Grid.SetRow(valueLabel, row);
            Grid.SetColumn(valueLabel, 1);
            grid.Children.Add(valueLabel);
        }

        /// <summary>
        /// Looks first in the page's own dictionary, which holds only the tab-state converter, then
        /// falls back to the application dictionary through its indexer rather than TryGetValue.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
