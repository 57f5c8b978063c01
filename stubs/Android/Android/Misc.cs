// Stand-in for Mono.Android (Android.Runtime, .Util, .Views, .Graphics, .Text, .Widget, .Media,
// .Net, .Provider, Manifest): the plain members the app's renderers and services call. Nothing is
// drawn on this device; values are kept so that they can be read back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public static class JavaObjectExtensions
    {
        /// <summary>
        /// A value of the wrong type gives null here, whereas Xamarin's JavaCast throws
        /// InvalidCastException.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => instance as T;
    }

    /// <summary>A Java list of plain values (as Firestore hands arrays over).</summary>
    public class JavaList : Java.Lang.Object, IEnumerable<object>
    {
        readonly List<object> _items;

        public JavaList(IEnumerable<object> items)
        {
            _items = new List<object>(items);
        }

        public IEnumerator<object> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        public override string ToString() => "[" + string.Join(", ", _items) + "]";
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>The log (logcat) lines, oldest first; each is also written to the console.</summary>
        public static List<string> Lines { get; } = new List<string>();

        /// <summary>
        /// Always returns 0 here; Android returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg)
        {
            var line = "D/" + tag + ": " + msg;
            lock (Lines)
                Lines.Add(line);
            Console.WriteLine(line);
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1280;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public static class TypedValue
    {
        /// <summary>
        /// Sp is scaled by Density like Dip, so the user's font scale (ScaledDensity in Android) is
        /// ignored; with the fixed density of 2, 10 sp gives 20 px.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Px ? value : value * metrics.Density;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
    }

    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2,
    }

    public class View : Java.Lang.Object
    {
        public View()
        {
        }

        public View(Android.Content.Context context)
        {
        }

        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public LayerType LayerType { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Android.Content.Res.Resources Resources => Android.App.Application.Context.Resources;

        public void SetBackground(Android.Graphics.Drawables.Drawable background) => Background = background;

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable background) => Background = background;

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);

        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint) => LayerType = layerType;

        /// <summary>
        /// Always null, even for an id in the view's tree.
        /// </summary>
        public View FindViewById(int id) => null;

        /// <summary>
        /// Always null, so HideSoftInputFromWindow here always returns false, while Android gives a
        /// token once the view is attached to a window.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup()
        {
        }

        public ViewGroup(Android.Content.Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        /// <summary>
        /// No child is ever added, so any index throws ArgumentOutOfRangeException here, where
        /// Android returns null for an index out of range.
        /// </summary>
        public View GetChildAt(int index) => _children[index];

        protected virtual bool DrawChild(Android.Graphics.Canvas canvas, View child, long drawingTime) => true;
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View();

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>Times the app asked to hide the soft keyboard.</summary>
        public static int HideRequests { get; private set; }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            HideRequests++;
            return windowToken != null;
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color LightGray => new Color(211, 211, 211, 255);

        /// <summary>
        /// Only hex digits are read, with the '#' optional. A colour name throws FormatException. A
        /// length other than 6 or 8 is taken as it stands: "#FFF" becomes 0x00000FFF, which is
        /// alpha 0, red 0, green 15 and blue 255. Android throws IllegalArgumentException for such
        /// a length.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            uint value = Convert.ToUInt32(hex, 16);
            if (hex.Length == 6)
                value |= 0xFF000000;
            return new Color((int)((value >> 16) & 0xFF), (int)((value >> 8) & 0xFF), (int)(value & 0xFF), (int)(value >> 24));
        }

        public static explicit operator int(Color color) => color.ToArgb();

        public override string ToString() => "#" + ((uint)ToArgb()).ToString("X8");
    }

    [Flags]
    public enum PaintFlags
    {
        UnderlineText = 8,
        StrikeThruText = 16,
    }

    public class Paint : Java.Lang.Object
    {
        public Typeface Typeface { get; private set; }

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
    }

    [Flags]
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
    }

    public class Typeface : Java.Lang.Object
    {
        public string Path { get; private set; }

        public string FamilyName { get; private set; }

        public TypefaceStyle Style { get; private set; }

        public static Typeface Create(string familyName, TypefaceStyle style)
        {
            return new Typeface { FamilyName = familyName, Style = style };
        }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager assets, string path)
        {
            return new Typeface { Path = path };
        }
    }

    public class PorterDuff
    {
        public enum Mode
        {
            SrcIn = 5,
        }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction
        {
            Cw = 0,
            Ccw = 1,
        }

        public void AddCircle(float x, float y, float radius, Direction dir)
        {
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public int Save() => 1;

        public bool ClipPath(Path path) => true;

        public void Restore()
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
    }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public Color Color { get; private set; }
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;

        public void SetColor(Color color) => Color = color;

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        ExclusiveExclusive = 33,
    }

    public class TextPaint : Android.Graphics.Paint
    {
    }

    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string _text;
        readonly List<(Java.Lang.Object span, int start, int end, SpanTypes flags)> _spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableString(Java.Lang.ICharSequence source)
        {
            _text = source?.ToString() ?? string.Empty;
            if (source is SpannableString spannable)
                _spans.AddRange(spannable._spans);
        }

        public Java.Lang.Object[] GetSpans(int queryStart, int queryEnd, Java.Lang.Class kind)
        {
            var result = new List<Java.Lang.Object>();
            foreach (var span in _spans)
                if (span.start < queryEnd && span.end > queryStart && kind.Type.IsInstanceOfType(span.span))
                    result.Add(span.span);
            return result.ToArray();
        }

        /// <summary>
        /// A span that was never set gives 0 here, where Android returns -1.
        /// </summary>
        public int GetSpanStart(Java.Lang.Object what) => _spans.Find(s => s.span == what).start;

        public int GetSpanEnd(Java.Lang.Object what) => _spans.Find(s => s.span == what).end;

        public SpanTypes GetSpanFlags(Java.Lang.Object what) => _spans.Find(s => s.span == what).flags;

        public void RemoveSpan(Java.Lang.Object what) => _spans.RemoveAll(s => s.span == what);

        /// <summary>
        /// Setting a span that is already set adds a second entry here, whereas Android moves the
        /// existing span.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => _spans.Add((what, start, end, flags));

        public override string ToString() => _text;
    }
}

namespace Android.Text.Style
{
    public abstract class MetricAffectingSpan : Java.Lang.Object
    {
        public abstract void UpdateDrawState(Android.Text.TextPaint tp);

        public abstract void UpdateMeasureState(Android.Text.TextPaint textPaint);
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Android.Content.Context context) : base(context)
        {
        }

        public Android.Graphics.Typeface Typeface { get; set; }
        public Android.Graphics.PaintFlags PaintFlags { get; set; }
        public Java.Lang.ICharSequence TextFormatted { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Android.Content.Context context) : base(context)
        {
        }

        public string Hint { get; set; }
        public Android.Graphics.Color HintTextColor { get; private set; }

        public void SetHintTextColor(Android.Graphics.Color color) => HintTextColor = color;
    }

    public class SearchView : Android.Views.View
    {
        public SearchView(Android.Content.Context context) : base(context)
        {
        }
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Android.Content.Context context) : base(context)
        {
        }

        public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode)
        {
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            // Only Notification matches Android's URI (notification_sound): Ringtone gives
            // ringtone_sound and Alarm gives alarm_sound, where Android uses ringtone and
            // alarm_alert.
            return Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _value;

        Uri(string value)
        {
            _value = value;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _value;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageUnknownAppSources = "android.settings.MANAGE_UNKNOWN_APP_SOURCES";
    }
}
