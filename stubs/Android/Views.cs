// Stand-in for Mono.Android (Android.Views, Android.Widget, Android.Webkit, Android.Graphics,
// Android.Text, Android.Util): views inflated from the app's layout XML, their events, fonts, toasts
// and the log. Only what JalsaVex calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Builds a tree of view objects from the app's layout XML and keeps the state the device reads
    /// and changes: text, checked state, focus, images and page text. ViewStates has no Invisible
    /// value here, unlike Android's.
    /// </summary>
    public enum ViewStates { Visible = 0, Gone = 8 }

    public class View
    {
        internal int Id;
        internal string Kind;
        internal ViewGroup Parent;
        private IOnClickListener listener;

        public View() => Kind = GetType().Name;

        public Context Context { get; internal set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public Drawable Background { get; set; }
        /// <summary>
        /// Always null here, while on Android an attached view gives its window's token.
        /// </summary>
        public IBinder WindowToken => null;
        public bool IsFocused => Phone.Focused == this;

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener l) => listener = l;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            listener?.OnClick(this);
            return Click != null || listener != null;
        }

        public void SetBackgroundResource(int resid) => Background = new Drawable(resid);

        public void ClearFocus()
        {
            if (!IsFocused)
                return;
            Phone.Focused = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs());
        }

        // The person touches a field: it takes the focus from the one that had it.
        internal void Focus()
        {
            var previous = Phone.Focused;
            if (previous == this)
                return;
            Phone.Focused = this;
            previous?.FocusChange?.Invoke(previous, new FocusChangeEventArgs());
            FocusChange?.Invoke(this, new FocusChangeEventArgs());
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id) => Tree().FirstOrDefault(v => v.Id == id);

        internal IEnumerable<View> Tree() =>
            new[] { this }.Concat((this as ViewGroup)?.Children.SelectMany(c => c.Tree()) ?? Enumerable.Empty<View>());

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public class FocusChangeEventArgs : EventArgs
        {
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new();

        public void AddView(View child)
        {
            // A child that already has a parent is taken again here, where Android throws.
            child.Parent = this;
            Children.Add(child);
        }
    }

    public class Window
    {
        internal int Width, Height;

        public void SetLayout(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class InflateException : Exception
    {
        internal InflateException(string message) : base(message)
        {
        }
    }

    // Builds views from the app's Resources/layout XML by element name, as a phone does.
    public class LayoutInflater
    {
        internal static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        private static readonly Dictionary<string, Func<View>> Kinds = new()
        {
            ["ProgressBar"] = () => new View(),
            ["LinearLayout"] = () => new LinearLayout(),
            ["RelativeLayout"] = () => new ViewGroup(),
            ["RadioGroup"] = () => new LinearLayout(),
            ["TextView"] = () => new TextView(),
            ["EditText"] = () => new EditText(),
            ["Button"] = () => new Button(),
            ["CheckBox"] = () => new CheckBox(),
            ["RadioButton"] = () => new RadioButton(),
            ["ImageView"] = () => new ImageView(),
            ["ImageButton"] = () => new ImageButton(),
            ["WebView"] = () => new Webkit.WebView(),
            ["android.support.v7.widget.RecyclerView"] = () => new Support.V7.Widget.RecyclerView(),
            ["android.support.v4.view.ViewPager"] = () => new Support.V4.View.ViewPager(),
            ["com.google.android.gms.maps.MapView"] = () => new Gms.Maps.MapView(),
        };

        private readonly Context context;

        internal LayoutInflater(Context context) => this.context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Phone.Layout(resource));
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        /// <summary>
        /// Only the id, text, visibility, src and background attributes are read, and a ProgressBar
        /// becomes a plain View and a RelativeLayout a plain ViewGroup.
        /// </summary>
        private View Build(XElement element)
        {
            var name = element.Name.LocalName;
            if (!Kinds.TryGetValue(name, out var make))
                throw new InflateException("Binary XML file line #" + ((IXmlLineInfo)element).LineNumber + ": Error inflating class " + name);
            var view = make();
            view.Context = context;
            view.Kind = name.Substring(name.LastIndexOf('.') + 1);
            string Attribute(string attribute) => (string)element.Attribute(Android + attribute);
            if (Attribute("id") is string id)
                view.Id = Phone.Id("id", id.Substring(id.IndexOf('/') + 1));
            if (Attribute("text") is string text && view is TextView textView)
                textView.Text = text.StartsWith("@string/") ? Phone.String(text.Substring(8)) : text;
            if (Attribute("visibility") is string visibility)
                view.Visibility = Enum.Parse<ViewStates>(visibility, true);
            if (Image(Attribute("src")) is Drawable src && view is ImageView imageView)
                imageView.Image = src;
            if (Image(Attribute("background")) is Drawable background)
                view.Background = background;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }

        // @drawable/x
        private static Drawable Image(string value) => value == null ? null : new Drawable(Phone.Id("drawable", value.Substring("@drawable/".Length)));
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        // The device has no on-screen keyboard to hide.
        public void HideSoftInputFromWindow(IBinder windowToken, int flags)
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        internal readonly string Name;

        // Fails, as on a phone, for an id that is no image of the app.
        internal Drawable(int id) => Name = Phone.Name(id, "drawable");
    }
}

namespace Android.Graphics
{
    /// <summary>
    /// Italic and BoldItalic are missing here.
    /// </summary>
    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Typeface
    {
        /// <summary>
        /// A missing font throws FileNotFoundException here, where Android throws a
        /// RuntimeException.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) =>
            File.Exists(mgr.Path(path)) ? new Typeface() : throw new FileNotFoundException("Font asset not found " + path);
    }

    public struct Color
    {
        /// <summary>
        /// The channels are dropped here, unlike Android's Color, which keeps them.
        /// </summary>
        public Color(int r, int g, int b)
        {
        }
    }
}

namespace Android.Text
{
    public static class Html
    {
        // The page's text: block tags part words, other tags go, entities are decoded.
        public static string FromHtml(string html)
        {
            // Gives plain text here, while Android's Html.FromHtml gives a styled ISpanned.
            html = Regex.Replace(html, @"<(head|script|style)\b[\s\S]*?</\1>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</?(p|div|br|li|ul|ol|h\d|tr|td|table|body)\b[^>]*>", " ", RegexOptions.IgnoreCase);
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            return Regex.Replace(html, @"\s+", " ").Trim();
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// Only Px exists here; Android also has Dip and Sp, and SetTextSize ignores the unit.
    /// </summary>
    public enum ComplexUnitType { Px = 0 }

    // The device's screen: two pixels a dp.
    public class DisplayMetrics
    {
        public float Density => 2f;
    }

    // Errors show on the device's screen; debug lines go to its standard error, as a logcat.
    public static class Log
    {
        public static void Debug(string tag, string msg) => Console.Error.WriteLine("D/" + tag + ": " + msg);

        public static void Error(string tag, string msg) => Phone.Event("log: E " + tag + ": " + msg);
    }
}

namespace Android.Webkit
{
    public class WebView : Views.View
    {
        internal string Url, Page;

        // file:///android_asset/ pages come from the app's assets; a missing one shows the error page.
        public void LoadUrl(string url)
        {
            const string assets = "file:///android_asset/";
            // Any other URL, such as an http one, also gives the error page here, where Android
            // would load it.
            var path = url.StartsWith(assets) ? Phone.Asset(url.Substring(assets.Length)) : null;
            Url = url;
            Page = path != null && File.Exists(path) ? Text.Html.FromHtml(File.ReadAllText(path)) : "Webpage not available";
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
    }

    public class TextView : View
    {
        private string text = "";

        public string Text { get => text; set => text = value ?? ""; }

        public float TextSize { get; private set; } = 14f;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(char[] text, int start, int len) => Text = new string(text, start, len);

        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        // The text screen shows no fonts nor colours.
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        public void SetTextColor(Color color)
        {
        }

        internal void PressAction() => EditorAction?.Invoke(this, new EditorActionEventArgs());

        public class EditorActionEventArgs : EventArgs
        {
        }
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class CompoundButton : Button
    {
        private bool isChecked;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        // Raises CheckedChange only on a change; a radio button checked in a RadioGroup unchecks the others.
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (value && this is RadioButton && Parent?.Kind == "RadioGroup")
                    foreach (var other in Parent.Children.OfType<RadioButton>().Where(r => r != this))
                        other.Checked = false;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
            }
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        internal virtual void Toggle() => Checked = !Checked;

        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class CheckBox : CompoundButton
    {
    }

    public class RadioButton : CompoundButton
    {
        internal override void Toggle() => Checked = true;
    }

    public class ImageView : View
    {
        internal Drawable Image;

        public void SetImageResource(int resId) => Image = new Drawable(resId);
    }

    public class ImageButton : ImageView
    {
    }

    /// <summary>
    /// Only Long exists here; Android also has Short, and MakeText ignores the duration.
    /// </summary>
    public enum ToastLength { Long = 1 }

    public class Toast
    {
        private readonly string text;

        private Toast(string text) => this.text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Event("toast: " + text);
    }
}
