/*
 * Shows a full-screen dialog of check boxes, one per establishment type and one per note A to D,
 * and returns the chosen set when the filter button is pressed. newInstance packs each incoming
 * item's selection into a boolean array in Arguments. OnCreateView rebuilds FilterItem objects
 * from that array, sets every box to match, and only then subscribes the handlers. Each box
 * handler flips its item's IsSelected and refreshes the select-all label, whose state is kept in
 * IsAnyFilter. The filter button passes the items and that flag to fireFilterChange and closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using System.Collections.ObjectModel;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalsaVex.DesignModels;
using JalsaVex.Interfaces;
using System.Linq;
using JalsaVex.Droid.Interfaces;
using Android.Graphics;
using JalsaVexModel;

namespace JalsaVex.Droid.Views
{
    public class FiltreFragment : DefaultFragment
    {
        private IFilterViewModel viewModel;
        private CheckBox restaurant;
        private CheckBox restauration;
        private CheckBox traiteur;
        private CheckBox charcuterie;
        private CheckBox chocolatier;
        private CheckBox glacier;
        private CheckBox boulangerie;
        private CheckBox fromagerie;
        private CheckBox alimentation;
        private CheckBox primeur;
        private CheckBox supermarche;
        private CheckBox poissonerie;
        private CheckBox note_a;
        private CheckBox note_b;
        private CheckBox note_c;
        private CheckBox note_d;

        private Button filtreButton;
        private TextView check_uncheck;

        /// <summary>
        /// One item per mapped type in the order of the types list in InitFilters; the check box
        /// handlers keep it in step with the boxes, and it is what the filter button hands on.
        /// </summary>
        private ObservableCollection<FilterItem> filters;
        /// <summary>
        /// True while at least one item is selected; SelectionTextChange sets it during
        /// OnCreateView, so the initial true is overwritten before any click reads it.
        /// </summary>
        private bool IsAnyFilter = true;
        Typeface font;
        Typeface font2;
        /// <summary>
        /// Display density multiplier used by OnResume to turn the dialog's dp size into pixels.
        /// </summary>
        private float scale;

        /// <summary>
        /// The fonts and scale are held in fields rather than in Arguments, so they are not in the
        /// saved bundle: when the system rebuilds the dialog (rotation, process restore) through
        /// the empty constructor, they are loaded again from the application, as MainView loads
        /// them.
        /// </summary>
        public FiltreFragment() : this(Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Dosis-SemiBold.ttf"),
            Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Dosis-Regular.ttf"), Application.Context.Resources.DisplayMetrics.Density)
        {
        }

        /// <summary>
        /// Keeps the fonts and density in fields; it does not set Arguments, so OnCreateView needs
        /// newInstance or a system restore to have supplied them.
        /// </summary>
        public FiltreFragment(Typeface font, Typeface font2, float scale)
        {
            this.font = font;
            this.font2 = font2;
            this.scale = scale;
        }

        /// <summary>
        /// Builds the dialog and stores one boolean per incoming filter, in enumeration order.
        /// InitFilters reads that array by position against its own list of 17 types, so the
        /// caller's sequence must follow that list entry for entry.
        /// </summary>
        public static FiltreFragment newInstance(IEnumerable<FilterItem> filters, Typeface font, Typeface font2, float scale)
        {
            var dialog = new FiltreFragment(font, font2, scale);
            // NoTitle with the full-screen style; OnResume then shrinks the window to a fixed
            // size.
            dialog.SetStyle(DialogFragmentStyle.NoTitle, Resource.Style.FullScreenDialogStyle);

            Bundle args = new Bundle();
            // Count() walks the sequence once and the loop walks it again, so both passes must see
            // the same items in the same order.
            bool[] states = new bool[filters.Count()];
            int i = 0;
            foreach (var item in filters)
            {
                states[i] = item.IsSelected;
                i++;
            }
            args.PutBooleanArray("states", states);
            dialog.Arguments = args;

            return dialog;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Adding 0.5 before the cast rounds to the nearest pixel: at density 1.5, 320 gives
            // 480.5 and becomes 480, and 430 gives 645.5 and becomes 645.
            int pixels_320 = (int)(320 * scale + 0.5f);
            int pixels_430 = (int)(430 * scale + 0.5f);
            // Runs on every resume, so the fixed size is set again after the window has been shown
            // or recreated.
            this.Dialog.Window.SetLayout(pixels_320, pixels_430);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // If no Arguments were set, this line throws NullReferenceException before any view is
            // built.
            bool[] states = Arguments.GetBooleanArray("states");
            var view = inflater.Inflate(Resource.Layout.filtre_fragment, container, false);

            restaurant = view.FindViewById<CheckBox>(Resource.Id.checkBoxRestaurant);
            restauration = view.FindViewById<CheckBox>(Resource.Id.checkBoxRestauration);
            traiteur = view.FindViewById<CheckBox>(Resource.Id.checkBoxTraiteur);
            charcuterie = view.FindViewById<CheckBox>(Resource.Id.checkBoxCharcuterieTraiteur);
            chocolatier = view.FindViewById<CheckBox>(Resource.Id.checkBoxChocolatier);
            glacier = view.FindViewById<CheckBox>(Resource.Id.checkBoxGlacier);
            boulangerie = view.FindViewById<CheckBox>(Resource.Id.checkBoxBoulangerie);
            fromagerie = view.FindViewById<CheckBox>(Resource.Id.checkBoxFromageriePremier);
            alimentation = view.FindViewById<CheckBox>(Resource.Id.checkBoxAlimentationDetail);
            primeur = view.FindViewById<CheckBox>(Resource.Id.checkBoxMagasinPrimeur);
            supermarche = view.FindViewById<CheckBox>(Resource.Id.checkBox_Supermarche);
            poissonerie = view.FindViewById<CheckBox>(Resource.Id.checkBox_Poissonerie);
            filtreButton = view.FindViewById<Button>(Resource.Id.filtreButton);
            check_uncheck = view.FindViewById<TextView>(Resource.Id.check_uncheck);

            note_a = view.FindViewById<CheckBox>(Resource.Id.checkBoxNoteA);
            note_b= view.FindViewById<CheckBox>(Resource.Id.checkBoxNoteB);
            note_c = view.FindViewById<CheckBox>(Resource.Id.checkBoxNoteC);
            note_d = view.FindViewById<CheckBox>(Resource.Id.checkBoxNoteD);

            // The order matters: the items must exist before the boxes are set from them, and the
            // label is computed from those items.
            filters = InitFilters(states);
            InitChecboxStates();
            SelectionTextChange();
            // Handlers are attached only after InitChecboxStates. Because each handler flips its
            // item instead of reading the new state, subscribing earlier would let the initial
            // Checked assignments invert every item whose box started unchecked.
            restaurant.CheckedChange += HandleRestaurant;
            restauration.CheckedChange += HandleRestauration;
            traiteur.CheckedChange += HandleTraiteur;
            charcuterie.CheckedChange += HandleCharcuterie;
            chocolatier.CheckedChange += HandleChocolatier;
            glacier.CheckedChange += HandleGlacier;
            boulangerie.CheckedChange += HandleBoulangerie;
            fromagerie.CheckedChange += HandleFromagerie;
            alimentation.CheckedChange += HandleAlimentation;
            primeur.CheckedChange += HandlePrimeur;
            supermarche.CheckedChange += HandleSupermarche;
            poissonerie.CheckedChange += HandlePoissonerie;
            filtreButton.Click += HandleFiltre;
            check_uncheck.Click += HandleCheckUncheck;

            note_a.CheckedChange += HandleNoteA;
            note_b.CheckedChange += HandleNoteB;
            note_c.CheckedChange += HandleNoteC;
            note_d.CheckedChange += HandleNoteD;


            //Change font
            restaurant.SetTypeface(font2, TypefaceStyle.Normal);
            restauration.SetTypeface(font2, TypefaceStyle.Normal);
            traiteur.SetTypeface(font2, TypefaceStyle.Normal);
            charcuterie.SetTypeface(font2, TypefaceStyle.Normal);
            chocolatier.SetTypeface(font2, TypefaceStyle.Normal);
            glacier.SetTypeface(font2, TypefaceStyle.Normal);
            boulangerie.SetTypeface(font2, TypefaceStyle.Normal);
            fromagerie.SetTypeface(font2, TypefaceStyle.Normal);
            alimentation.SetTypeface(font2, TypefaceStyle.Normal);
            primeur.SetTypeface(font2, TypefaceStyle.Normal);
            supermarche.SetTypeface(font2, TypefaceStyle.Normal);
            poissonerie.SetTypeface(font2, TypefaceStyle.Normal);
            note_a.SetTypeface(font2, TypefaceStyle.Normal);
            note_b.SetTypeface(font2, TypefaceStyle.Normal);
            note_c.SetTypeface(font2, TypefaceStyle.Normal);
            note_d.SetTypeface(font2, TypefaceStyle.Normal);
            filtreButton.SetTypeface(font, TypefaceStyle.Bold);
            check_uncheck.SetTypeface(font, TypefaceStyle.Bold);

            return view;
        }

        /// <summary>
        /// Turns the saved boolean array back into FilterItem objects. It pairs each listed type
        /// with states[i] and keeps only the types that UATypeMapping knows. Id is the enum's
        /// integer value, and ImageName and TypeName come from the enum name and the mapping.
        /// </summary>
        private ObservableCollection<FilterItem> InitFilters(bool[] states)
        {
            var ret = new ObservableCollection<FilterItem>();
            foreach (var item in states)
            {
                // Logs each raw saved state under the FiltersStates tag, for debugging only.
                Android.Util.Log.Debug("FiltersStates", item.ToString());
            }
            // This order defines what each index of the states array means. The array built in
            // newInstance must use the same order, and thirteen establishment types come before
            // the four notes.
            var types = new List<UAType>()
            {
                UAType.Restaurant,
                UAType.CollectiveCatering,
                UAType.Delicatessen,
                UAType.Butchery,
                UAType.Chocolate,
                UAType.Glacier,
                UAType.Bakery,
                UAType.CheeseDairy,
                UAType.GeneralGrocery,
                UAType.Primeur,
                UAType.Supermarket,
                UAType.Fishmonger,
                UAType.ProductionTransformation,
                UAType.NoteA,
                UAType.NoteB,
                UAType.NoteC,
                UAType.NoteD
            };

            int i = 0;
            foreach (var item in types)
            {
                // A type missing from the mapping yields a default pair whose Value is null, so
                // that type gets no item. The Single lookups elsewhere then throw
                // InvalidOperationException for it.
                var mappedItem = UATypeMapping.Mapping.FirstOrDefault(x => x.Key == item);
                if(mappedItem.Value != null)
                {
                    var localItem = new FilterItem();
                    localItem.Id = (int)item;
                    localItem.Type = item;
                    localItem.ImageName = item.ToString();
                    // i advances for every listed type, even unmapped ones, so states stay aligned
                    // with the types list. A states array shorter than the 17 listed types throws
                    // IndexOutOfRangeException. ProductionTransformation has no check box here, so
                    // it starts unselected: what the dialog applies is what the boxes show.
                    localItem.IsSelected = states[i] && item != UAType.ProductionTransformation;
                    localItem.TypeName = mappedItem.Value.Name;
                    ret.Add(localItem);
                }
                i += 1;
            }

            return ret;
        }

        /// <summary>
        /// Sets the label to offer deselect-all when any item is selected and select-all otherwise.
        /// It also records the choice in IsAnyFilter for HandleCheckUncheck and HandleFiltre.
        /// </summary>
        private void SelectionTextChange()
        {
            if (IsAnySelected())
            {
                check_uncheck.Text = "TOUT DESELECTIONNER";
                IsAnyFilter = true;
                return;
            }
            check_uncheck.Text = "TOUT SELECTIONNER";
            IsAnyFilter = false;
        }

        /// <summary>
        /// Linear scan that stops at the first selected item; an empty collection gives false.
        /// </summary>
        private bool IsAnySelected()
        {
            foreach (var item in filters)
            {
                if (item.IsSelected)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies each item's selection onto its box. It runs before the handlers are subscribed,
        /// so these assignments do not flip any item. Single throws if a box's type has no item,
        /// for example when the mapping lacks it.
        /// </summary>
        private void InitChecboxStates()
        {
            foreach (var item in filters)
            {
                // Logs every item before the boxes are set, for debugging.
                Android.Util.Log.Debug("FiltersBeforeCheck", item.ImageName +" : "+ item.IsSelected.ToString());
            }
            var item_filter = filters.Single(x => x.Type == UAType.Restaurant);
            restaurant.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.CollectiveCatering);
            restauration.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Delicatessen);
            traiteur.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Butchery);
            charcuterie.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Chocolate);
            chocolatier.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Glacier);
            glacier.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Bakery);
            boulangerie.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.CheeseDairy);
            fromagerie.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.GeneralGrocery);
            alimentation.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Primeur);
            primeur.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Supermarket);
            supermarche.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.Fishmonger);
            poissonerie.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.NoteA);
            note_a.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.NoteB);
            note_b.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.NoteC);
            note_c.Checked = item_filter.IsSelected;
            item_filter = filters.Single(x => x.Type == UAType.NoteD);
            note_d.Checked = item_filter.IsSelected;

            // Logs again after setting; with no handlers attached yet, the values should match the
            // earlier log.
            foreach (var item in filters)
            {
                Android.Util.Log.Debug("FiltersAfterCheck", item.ImageName + " : " + item.IsSelected.ToString());
            }
        }

        /// <summary>
        /// Flips the fishmonger item rather than copying e.IsChecked. This stays correct only while
        /// the item and its box agree, which OnCreateView sets up and which holds because
        /// CheckedChange fires only on a real change. Every box handler below works the same way
        /// for its own type.
        /// </summary>
        private void HandlePoissonerie(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Fishmonger);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        /// <summary>
        /// Same flip as HandlePoissonerie, applied to the Supermarket item, followed by the label
        /// refresh.
        /// </summary>
        private void HandleSupermarche(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Supermarket);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandlePrimeur(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Primeur);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleAlimentation(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.GeneralGrocery);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleFromagerie(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.CheeseDairy);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleBoulangerie(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Bakery);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleGlacier(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Glacier);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleChocolatier(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Chocolate);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleCharcuterie(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Butchery);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleTraiteur(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Delicatessen);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleRestauration(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.CollectiveCatering);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        /// <summary>
        /// The restaurant box toggles the Restaurant item, then recomputes the label and
        /// IsAnyFilter.
        /// </summary>
        private void HandleRestaurant(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.Restaurant);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        /// <summary>
        /// The note boxes use the same toggle as the establishment boxes, so the NoteA to NoteD
        /// items sit in the same collection and count toward IsAnySelected.
        /// </summary>
        private void HandleNoteA(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.NoteA);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleNoteB(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.NoteB);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleNoteC(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.NoteC);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        private void HandleNoteD(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var item = filters.Single(x => x.Type == UAType.NoteD);
            item.IsSelected = !item.IsSelected;
            SelectionTextChange();
        }

        /// <summary>
        /// Changes the boxes, not the items. Each box whose state actually changes raises
        /// CheckedChange, and its handler flips the matching item, so items and boxes stay in step.
        /// Boxes already in the target state raise nothing and are left alone.
        /// </summary>
        private void HandleCheckUncheck(object sender, EventArgs e)
        {
            // The branch is chosen once from the flag read here. Handlers run during the
            // assignments and update IsAnyFilter part-way through, but that does not change which
            // branch runs. Example: with two boxes checked, both are cleared, the last handler
            // finds nothing selected, and the label switches to select-all.
            if (IsAnyFilter)
            {
                restaurant.Checked = false;
                restauration.Checked = false;
                traiteur.Checked = false;
                charcuterie.Checked = false;
                chocolatier.Checked = false;
                glacier.Checked = false;
                boulangerie.Checked = false;
                fromagerie.Checked = false;
                alimentation.Checked = false;
                primeur.Checked = false;
                supermarche.Checked = false;
                poissonerie.Checked = false;

                note_a.Checked = false;
                note_b.Checked = false;
                note_c.Checked = false;
                note_d.Checked = false;
            }
            else
            {
                restaurant.Checked = true;
                restauration.Checked = true;
                traiteur.Checked = true;
                charcuterie.Checked = true;
                chocolatier.Checked = true;
                glacier.Checked = true;
                boulangerie.Checked = true;
                fromagerie.Checked = true;
                alimentation.Checked = true;
                primeur.Checked = true;
                supermarche.Checked = true;
                poissonerie.Checked = true;
                note_a.Checked = true;
                note_b.Checked = true;
                note_c.Checked = true;
                note_d.Checked = true;
            }
        }

        /// <summary>
        /// Passes the current items and the any-selected flag to fireFilterChange. It then cancels
        /// the dialog, so the only thing that applies the filter is this call.
        /// </summary>
        private void HandleFiltre(object sender, EventArgs e)
        {
            fireFilterChange(filters, IsAnyFilter);
            // Cancel closes the dialog once the filter has been handed on.
            Dialog.Cancel();
        }
    }
}
