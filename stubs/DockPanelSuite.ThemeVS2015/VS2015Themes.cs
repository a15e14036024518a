// Stand-in for DockPanelSuite.ThemeVS2015: VS2015BlueTheme, VS2015LightTheme and VS2015DarkTheme
// as plain themes for DockPanelSuite 3.1.1. Each configures every factory of the extender with
// the plain painters of PlainFactories.cs and fills a colour palette from a few base colours.
using System;
using System.Drawing;
using System.Reflection;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class VS2015BlueTheme : PlainVS2015Theme
    {
        public VS2015BlueTheme() : base(Color.FromArgb(41, 57, 85), Color.White, Color.FromArgb(77, 96, 130),
            Color.FromArgb(255, 242, 157), Color.Black, Color.FromArgb(214, 219, 233), Color.FromArgb(253, 244, 191)) { }
    }

    public class VS2015LightTheme : PlainVS2015Theme
    {
        public VS2015LightTheme() : base(Color.FromArgb(238, 238, 242), Color.FromArgb(68, 68, 68), Color.FromArgb(204, 206, 219),
            Color.FromArgb(0, 122, 204), Color.White, Color.FromArgb(238, 238, 242), Color.FromArgb(201, 222, 245)) { }
    }

    public class VS2015DarkTheme : PlainVS2015Theme
    {
        public VS2015DarkTheme() : base(Color.FromArgb(45, 45, 48), Color.FromArgb(241, 241, 241), Color.FromArgb(63, 63, 70),
            Color.FromArgb(0, 122, 204), Color.White, Color.FromArgb(45, 45, 48), Color.FromArgb(62, 62, 64)) { }
    }

    /// <summary>
    /// A theme from seven colours: window background and text, inactive caption/tab, active
    /// caption/tab and its text, tool and menu bars, and hovered items.
    /// </summary>
    public abstract class PlainVS2015Theme : ThemeBase
    {
        protected PlainVS2015Theme(Color back, Color text, Color inactive, Color active, Color activeText, Color bar, Color hover)
        {
            ColorPalette = new DockPanelColorPalette(new PlainPaletteFactory(back, text, inactive, active, activeText, bar, hover));
            ToolStripRenderer = new VisualStudioToolStripRenderer(ColorPalette);
            Extender.AutoHideStripFactory = new PlainFactories();
            Extender.AutoHideWindowFactory = new PlainFactories();
            Extender.DockPaneCaptionFactory = new PlainFactories();
            Extender.DockPaneStripFactory = new PlainFactories();
            Extender.DockPaneSplitterControlFactory = new PlainFactories();
            Extender.WindowSplitterControlFactory = new PlainFactories();
            Extender.DockWindowFactory = new PlainFactories();
            Extender.DockOutlineFactory = new PlainFactories();
            Extender.DockIndicatorFactory = new PlainFactories();
            Extender.PaneIndicatorFactory = new PlainFactories();
            Extender.PanelIndicatorFactory = new PlainFactories();
        }
    }

    internal class PlainPaletteFactory : IPaletteFactory
    {
        private readonly Color back, text, inactive, active, activeText, bar, hover;

        public PlainPaletteFactory(Color back, Color text, Color inactive, Color active, Color activeText, Color bar, Color hover)
        {
            this.back = back; this.text = text; this.inactive = inactive; this.active = active;
            this.activeText = activeText; this.bar = bar; this.hover = hover;
        }

        /// <summary>
        /// Every colour of every part gets a colour by its name: command bar parts (menus, tool
        /// bars) take the bar colours, hovered and pressed parts the hover colour, the rest the
        /// window colours; texts, glyphs and arrows take the text colour of their part, borders
        /// and separators the inactive colour. Captions and tabs are set after that.
        /// </summary>
        public void Initialize(DockPanelColorPalette palette)
        {
            Color barText = bar.GetBrightness() > 0.5f ? Color.Black : Color.White;
            foreach (PropertyInfo part in typeof(DockPanelColorPalette).GetProperties())
            {
                object value = part.GetValue(palette, null);
                if (value == null || part.PropertyType == typeof(Color) || part.PropertyType == typeof(VisualStudioColorTable)) continue;
                bool commandBar = part.Name.StartsWith("CommandBar");
                bool hovered = part.Name.Contains("Hovered") || part.Name.Contains("Pressed") || part.Name.Contains("Checked");
                foreach (PropertyInfo p in part.PropertyType.GetProperties())
                {
                    if (p.PropertyType != typeof(Color) || !p.CanWrite) continue;
                    Color c;
                    if (p.Name.Contains("Text") || p.Name.Contains("Glyph") || p.Name.Contains("Arrow") || p.Name == "Checkmark" || p.Name == "Button")
                        c = commandBar || hovered ? barText : text;
                    else if (p.Name.Contains("Border") || p.Name.Contains("Separator") || p.Name.Contains("Grip"))
                        c = inactive;
                    else
                        c = hovered ? hover : commandBar ? bar : back;
                    p.SetValue(value, c, null);
                }
            }
            palette.ToolWindowBorder = inactive;
            palette.ToolWindowSeparator = inactive;
            palette.ToolWindowCaptionActive.Background = active;
            palette.ToolWindowCaptionActive.Text = activeText;
            palette.ToolWindowCaptionActive.Button = activeText;
            palette.ToolWindowCaptionInactive.Background = inactive;
            palette.TabSelectedActive.Background = active;
            palette.TabSelectedActive.Text = activeText;
            palette.TabSelectedActive.Button = activeText;
            palette.TabSelectedInactive.Background = inactive;
            palette.ToolWindowTabSelectedActive.Background = active;
            palette.ToolWindowTabSelectedActive.Text = activeText;
            palette.ToolWindowTabSelectedInactive.Background = inactive;
            palette.AutoHideStripDefault.Background = back;
            palette.AutoHideStripDefault.Border = inactive;
            palette.DockTarget.GlyphArrow = active;
        }
    }
}
