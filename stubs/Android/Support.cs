// Stand-in for the Android support libraries (Android.Support.V4.App, .V4.View, .V4.Content,
// Android.Support.V7.Widget): fragments, the view pager, ContextCompat and the recycler view. Only
// what JalsaVex calls.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Imitates the support-library pager and list: both build their child views in a callback
    /// posted to the main loop. The pager builds one page at a time through its adapter's
    /// fragments, and the recycler view builds every row at once rather than only the visible ones.
    /// </summary>
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }

    public class FragmentManager
    {
        internal FragmentManager()
        {
        }
    }

    public class Fragment
    {
        public Bundle Arguments { get; set; }

        public Context Context { get; internal set; }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        protected FragmentPagerAdapter(FragmentManager fm)
        {
        }

        public abstract Fragment GetItem(int position);

        internal override Android.Views.View PageView(ViewPager pager, int position)
        {
            // GetItem is called again on every show, while the library's FragmentPagerAdapter
            // keeps each fragment it made and calls GetItem only for a position it has none for.
            var fragment = GetItem(position);
            fragment.Context = pager.Context;
            return fragment.OnCreateView(new LayoutInflater(pager.Context), pager, null);
        }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter
    {
        public abstract int Count { get; }

        internal abstract Android.Views.View PageView(ViewPager pager, int position);
    }

    // Shows one page: the adapter builds it at the next layout, and again on each swipe.
    public class ViewPager : ViewGroup
    {
        private PagerAdapter adapter;
        private readonly List<IOnPageChangeListener> listeners = new();
        internal int Current;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Current = 0;
                Phone.Post(() => Show(0));
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        private void Show(int position)
        {
            Current = position;
            Children.Clear();
            AddView(adapter.PageView(this, position));
        }

        internal void Swipe(int position)
        {
            Show(position);
            foreach (var listener in listeners)
                listener.OnPageSelected(position);
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id) => new Drawable(id);
    }
}

namespace Android.Support.V7.Widget
{
    // The rows are built at the next layout, one per item, through the adapter's view holders.
    public class RecyclerView : ViewGroup
    {
        private Adapter adapter;
        private LayoutManager layout;
        private bool layoutPending;

        public void SetLayoutManager(LayoutManager layout)
        {
            this.layout = layout;
            RequestLayout();
        }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter = adapter;
            RequestLayout();
        }

        private void RequestLayout()
        {
            if (layoutPending)
                return;
            layoutPending = true;
            Phone.Post(() =>
            {
                layoutPending = false;
                Children.Clear();
                for (var i = 0; adapter != null && layout != null && i < adapter.ItemCount; i++)
                {
                    var holder = adapter.OnCreateViewHolder(this, 0);
                    adapter.OnBindViewHolder(holder, i);
                    AddView(holder.ItemView);
                }
            });
        }

        public abstract class Adapter
        {
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
        }

        public class ViewHolder
        {
            public ViewHolder(Android.Views.View itemView) => ItemView = itemView;

            public Android.Views.View ItemView { get; }
        }

        public abstract class LayoutManager
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }
    }
}
