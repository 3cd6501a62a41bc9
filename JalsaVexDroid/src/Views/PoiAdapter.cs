/*
 * Fills a RecyclerView with UnitOfActivity search results. OnCreateViewHolder inflates the
 * poi_item layout into a PoiViewHolder, and OnBindViewHolder copies one result's icon, name,
 * activities and address into that holder and applies the three typefaces given to the
 * constructor. Each bind also hands the holder the view model, the RechercheView and the row
 * position, so a holder that is reused for another row carries that row's values. The list is kept
 * by reference, so ItemCount follows its current size.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using JalsaVex.ViewModels;
using JalsaVexModel;

namespace JalsaVex.Droid.Views
{
    /// <summary>
    /// One row per search result; a tap on a row opens its detail screen through PoiViewHolder.
    /// </summary>
    class PoiAdapter : RecyclerView.Adapter
    {
        SearchViewModel viewModel;
        RechercheView parent;
        List<UnitOfActivity> results;
        Typeface font;
        Typeface font2;
        Typeface font3;

        public PoiAdapter(SearchViewModel viewModel, RechercheView parent, List<UnitOfActivity> results, Typeface font, Typeface font2, Typeface font3)
        {
            this.viewModel = viewModel;
            this.parent = parent;
            this.results = results;
            this.font = font;
            this.font2 = font2;
            this.font3 = font3;
        }

        public override int ItemCount
        {
            get { return results.Count; }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row itself; the parent is passed
            // only so the layout's width and height params take effect.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.poi_item, parent, false);
            return new PoiViewHolder(itemView);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PoiViewHolder poiHolder = (PoiViewHolder)holder;
            UnitOfActivity activity = results[position];

            poiHolder.icon.SetImageResource(PoiViewHolder.GetIcon(activity.Type.Type));
            poiHolder.libelle.Text = activity.Name;
            // For example, activities ["A", "B"] give "A | B", and an empty list gives an empty
            // string.
            poiHolder.activite.Text = string.Join(" | ", activity.Activities);
            poiHolder.adresse.Text = activity.Address;
            // A null postal code or city becomes empty in the concatenation, which leaves a lone
            // space on that side.
            poiHolder.adresse2.Text = activity.PostalCode + " " + activity.City;

            poiHolder.libelle.SetTypeface(font, TypefaceStyle.Normal);
            poiHolder.activite.SetTypeface(font3, TypefaceStyle.Normal);
            poiHolder.adresse.SetTypeface(font2, TypefaceStyle.Normal);
            poiHolder.adresse2.SetTypeface(font2, TypefaceStyle.Normal);

            poiHolder.viewModel = viewModel;
            poiHolder.parent = parent;
            poiHolder.position = position;
        }
    }
}
