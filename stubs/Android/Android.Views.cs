// Stand-in for the Android host (not the real Android platform): Android.Views types Activity1 uses.
using System;
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>Flags for how the system bars show over a view (values as on Android).</summary>
    [Flags]
    public enum SystemUiFlags
    {
    }

    /// <summary>Whether a window may draw into the display cutout (values as on Android).</summary>
    public enum LayoutInDisplayCutoutMode
    {
        ShortEdges = 1,
    }

    /// <summary>A rectangle on the screen that draws and gets input.</summary>
    public class View
    {
        /// <summary>Receives the window insets given to a view.</summary>
        public interface IOnApplyWindowInsetsListener : IJavaObject
        {
            WindowInsets OnApplyWindowInsets(View v, WindowInsets insets);
        }

        /// <summary>How the system bars show while this view is visible.</summary>
        public SystemUiFlags SystemUiVisibility { get; set; }

        /// <summary>The listener given to SetOnApplyWindowInsetsListener.</summary>
        public IOnApplyWindowInsetsListener OnApplyWindowInsetsListener { get; private set; }

        /// <summary>Makes the listener the one the host gives this view's window insets to.</summary>
        public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener listener)
        {
            OnApplyWindowInsetsListener = listener;
        }
    }

    /// <summary>The top-level window of an activity.</summary>
    public class Window
    {
        /// <summary>The view at the root of the window.</summary>
        public View DecorView { get; } = new View();

        /// <summary>The window's layout settings.</summary>
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        /// <summary>Shows and hides the system bars over the window.</summary>
        public WindowInsetsController InsetsController { get; } = new WindowInsetsController();

        /// <summary>Whether the content is laid out inside the system bars (true) or under them (false).</summary>
        public bool DecorFitsSystemWindows { get; private set; } = true;

        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows)
        {
            DecorFitsSystemWindows = decorFitsSystemWindows;
        }
    }

    /// <summary>A window's layout settings.</summary>
    public class WindowManagerLayoutParams
    {
        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    /// <summary>Shows and hides the system bars over a window.</summary>
    public class WindowInsetsController
    {
        /// <summary>The WindowInsets.Type flags of the bars that are hidden.</summary>
        public int HiddenTypes { get; private set; }

        /// <summary>Hides the bars of the given WindowInsets.Type flags.</summary>
        public void Hide(int types)
        {
            HiddenTypes |= types;
        }
    }

    /// <summary>
    /// The parts of a window that system bars and the display cutout cover, per inset type;
    /// the host fills them in with SetInsets before giving them to a view.
    /// </summary>
    public sealed class WindowInsets
    {
        /// <summary>The inset types, one bit each (values as on Android).</summary>
        public static class Type
        {
            public static int StatusBars() { return 1 << 0; }
            public static int NavigationBars() { return 1 << 1; }
            static int CaptionBar() { return 1 << 2; }
            public static int DisplayCutout() { return 1 << 7; }
            public static int SystemBars() { return StatusBars() | NavigationBars() | CaptionBar(); }
        }

        const int TypeCount = 8;
        readonly Insets[] typeInsets = new Insets[TypeCount];

        public WindowInsets()
        {
            Array.Fill(typeInsets, Insets.None);
        }

        /// <summary>Sets the insets of each type in the mask.</summary>
        public void SetInsets(int typeMask, Insets insets)
        {
            for (int i = 0; i < TypeCount; i++)
            {
                if ((typeMask & (1 << i)) != 0)
                {
                    typeInsets[i] = insets;
                }
            }
        }

        /// <summary>The insets that cover all the types in the mask: the largest of them on each edge.</summary>
        public Insets GetInsets(int typeMask)
        {
            Insets result = Insets.None;
            for (int i = 0; i < TypeCount; i++)
            {
                if ((typeMask & (1 << i)) != 0)
                {
                    result = Insets.Max(result, typeInsets[i]);
                }
            }
            return result;
        }

        Insets SystemWindowInsets { get { return GetInsets(Type.SystemBars()); } }
        // Bars here are never hidden from the insets, so the stable insets (bars shown or not) are the same.
        Insets StableInsets { get { return SystemWindowInsets; } }

        /// <summary>Whether the system bars cover any edge.</summary>
        public bool HasSystemWindowInsets { get { return !IsNone(SystemWindowInsets); } }
        public int SystemWindowInsetLeft { get { return SystemWindowInsets.Left; } }
        public int SystemWindowInsetTop { get { return SystemWindowInsets.Top; } }
        public int SystemWindowInsetRight { get { return SystemWindowInsets.Right; } }
        public int SystemWindowInsetBottom { get { return SystemWindowInsets.Bottom; } }

        /// <summary>Whether the system bars, shown or not, would cover any edge.</summary>
        public bool HasStableInsets { get { return !IsNone(StableInsets); } }
        public int StableInsetLeft { get { return StableInsets.Left; } }
        public int StableInsetTop { get { return StableInsets.Top; } }
        public int StableInsetRight { get { return StableInsets.Right; } }
        public int StableInsetBottom { get { return StableInsets.Bottom; } }

        static bool IsNone(Insets insets)
        {
            return insets.Left == 0 && insets.Top == 0 && insets.Right == 0 && insets.Bottom == 0;
        }
    }
}
