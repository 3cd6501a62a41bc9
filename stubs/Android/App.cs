// Stand-in for Mono.Android (Android.App): the application, activities, dialogs and dialog
// fragments. Only what JalsaVex calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool AllowBackup;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Theme, Icon;
        public bool MainLauncher, NoHistory;
        public ScreenOrientation ScreenOrientation = ScreenOrientation.Unspecified;
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        public static Context Context { get; private set; }
    }

    public class Activity : Context
    {
        internal View Content;
        internal readonly List<Dialog> Dialogs = new();
        private LayoutInflater inflater;
        private FragmentManager fragmentManager;
        private bool finishing;

        public Intent Intent { get; internal set; }

        public ScreenOrientation RequestedOrientation { get; set; }

        public LayoutInflater LayoutInflater => inflater ??= new LayoutInflater(this);

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);

        public T FindViewById<T>(int id) where T : View => (T)Content?.FindViewById(id);

        // The activity goes once the current work is done; the one below it, if now on top, resumes.
        public void Finish()
        {
            if (finishing)
                return;
            finishing = true;
            Phone.Post(() =>
            {
                var wasTop = Phone.Top == this;
                Phone.Stack.Remove(this);
                if (wasTop)
                    Phone.Top?.Resume();
            });
        }

        // This activity and those below it in the app.
        public void FinishAffinity()
        {
            foreach (var activity in Phone.Stack.TakeWhile(a => a != this).Append(this).ToList())
                activity.Finish();
        }

        internal void Create() => OnCreate(null);

        internal void Resume()
        {
            OnResume();
            foreach (var dialog in Dialogs.ToList())
                dialog.Fragment?.OnResume();
        }
    }

    public class FragmentManager
    {
        internal readonly Activity Activity;

        internal FragmentManager(Activity activity) => Activity = activity;
    }

    public class Dialog
    {
        internal readonly Activity Owner;
        internal View Content;
        internal DialogFragment Fragment;

        internal Dialog(Context context) => Owner = (Activity)context;

        public Window Window { get; } = new Window();

        public void Show()
        {
            if (!Owner.Dialogs.Contains(this))
                Owner.Dialogs.Add(this);
        }

        public void Cancel() => Owner.Dialogs.Remove(this);
    }

    public class AlertDialog : Dialog
    {
        internal string Title, Message;
        internal readonly SortedDictionary<int, (Button Button, EventHandler<DialogClickEventArgs> Handler)> Buttons = new();

        private AlertDialog(Context context) : base(context)
        {
        }

        // Null until the dialog is shown, as on a phone.
        public Button GetButton(int whichButton) =>
            Owner.Dialogs.Contains(this) && Buttons.TryGetValue(whichButton, out var b) ? b.Button : null;

        // A button runs its handler, then the dialog goes.
        internal void Click(int which)
        {
            Buttons[which].Handler?.Invoke(this, new DialogClickEventArgs());
            Cancel();
        }

        public class Builder
        {
            private readonly AlertDialog dialog;

            public Builder(Context context) => dialog = new AlertDialog(context);

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

            private Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[(int)which] = (new Button { Text = text }, handler);
                return this;
            }

            /// <summary>
            /// Returns the single dialog that the builder holds, so two calls give the same object.
            /// Android's Builder.create makes a new AlertDialog on each call.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }

    public enum DialogFragmentStyle { NoTitle = 1 }

    public class DialogFragment
    {
        public Bundle Arguments { get; set; }

        public Activity Activity { get; private set; }

        public Dialog Dialog { get; private set; }

        // The theme must be a style of the app.
        public void SetStyle(DialogFragmentStyle style, int theme) => Phone.Name(theme, "style");

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnResume()
        {
        }

        // Committed once the current work is done: the dialog holds the fragment's view.
        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            Phone.Post(() =>
            {
                Dialog = new Dialog(Activity) { Fragment = this };
                Dialog.Content = OnCreateView(Activity.LayoutInflater, null, null);
                Dialog.Show();
                OnResume();
            });
        }
    }
}
