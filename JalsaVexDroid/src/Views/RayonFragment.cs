/*
 * Lets the user pick a search radius from four fixed values in a dialog. The dialog opens with the
 * radio for the stored radius checked. Tapping a radio only records the choice in memory. The
 * confirm button saves it through SettingsManager and then clicks the host activity's range
 * button, while the undo label just closes the dialog.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using JalsaVex.Droid.Core;
using JalsaVex.Interfaces;
using System;
using Android.Graphics;

namespace JalsaVex.Droid.Views
{
    class RayonFragment : DialogFragment
    {
        private IRangeViewModel viewModel;
        RadioButton rad0;
        RadioButton rad1;
        RadioButton rad2;
        RadioButton rad3;
        Button rayonButton;
        TextView undo;
        Typeface font;
        Typeface font2;
        /// <summary>
        /// Display density, used in OnResume to convert the dialog's dp size to pixels.
        /// </summary>
        float scale;
        /// <summary>
        /// _currentRadius is the value the dialog opened with. _newRadius starts equal to it and
        /// follows each radio tap, so confirming without a tap saves the original value.
        /// </summary>
        private int _currentRadius;
        private int _newRadius;

        /// <summary>
        /// Used when the system rebuilds the dialog (rotation, process restore): the fonts, scale
        /// and current radius are loaded again, as MainView loads them.
        /// </summary>
        public RayonFragment() : this(Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Dosis-SemiBold.ttf"),
            Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Dosis-Regular.ttf"), Application.Context.Resources.DisplayMetrics.Density,
            new SettingsManager().RetrieveRadius())
        {
        }

        public RayonFragment(Typeface font, Typeface font2, float scale, int currentRadius)
        {
            this.font = font;
            this.font2 = font2;
            this.scale = scale;
            _currentRadius = currentRadius;
            _newRadius = currentRadius;
        }

        // Permet de récupérer l'état courant
        public static RayonFragment newInstance(int currentRadius, Typeface font, Typeface font2, float scale)
        {
           
            RayonFragment rngF = new RayonFragment(font, font2, scale, currentRadius);
            // NoTitle removes the dialog's title bar, and the RayonDialog style themes the window.
            rngF.SetStyle(DialogFragmentStyle.NoTitle, Resource.Style.RayonDialog);
            return rngF;

        }

        public override void OnResume()
        {
            base.OnResume();
            
            // Converts 320 by 240 dp to pixels, adding 0.5 so the integer cast rounds to the
            // nearest value. At density 1.5, 320 dp gives 480.5, stored as 480, and 240 dp gives
            // 360.5, stored as 360.
            int width = (int)(320 * scale + 0.5f);
            int height = (int)(240 * scale + 0.5f);

            Dialog.Window.SetLayout(width,height);    
            
        }



        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.rayon_dialog, container, false);        
            rad0 = view.FindViewById<RadioButton>(Resource.Id.radioButton0);
            rad1 = view.FindViewById<RadioButton>(Resource.Id.radioButton1);
            rad2 = view.FindViewById<RadioButton>(Resource.Id.radioButton2);
            rad3 = view.FindViewById<RadioButton>(Resource.Id.radioButton3);
            rayonButton = view.FindViewById<Button>(Resource.Id.RayonButtonVue);
            undo = view.FindViewById<TextView>(Resource.Id.undoTextView);
            // Checks the radio that matches the opening radius without changing _newRadius.
            CurrentButtonChecked();
            rad0.Click += HandleRad0;
            rad1.Click += HandleRad1;
            rad2.Click += HandleRad2;
            rad3.Click += HandleRad3;
            rayonButton.Click += HandleRange;
            undo.Click += HandleUndo;
            // Fonts
            rad0.SetTypeface(font2, TypefaceStyle.Normal);
            rad1.SetTypeface(font2, TypefaceStyle.Normal);
            rad2.SetTypeface(font2, TypefaceStyle.Normal);
            rad3.SetTypeface(font2, TypefaceStyle.Normal);
            rayonButton.SetTypeface(font, TypefaceStyle.Bold);
            undo.SetTypeface(font, TypefaceStyle.Bold);

            return view;
        }

        // Radios 

        private void HandleRad0(object sender, EventArgs e)
        {
            // Each radio handler checks its own button and sets the matching value: radio 0 is
            // 5000, radio 1 is 10000, radio 2 is 20000 and radio 3 is 30000. Nothing is saved
            // until the confirm button is pressed.
            rad0.Checked = true;
            _newRadius = 5000;
        }

        private void HandleRad1(object sender, EventArgs e)
        {
            rad1.Checked = true;
            _newRadius = 10000;
        }

        private void HandleRad2(object sender, EventArgs e)
        {
            rad2.Checked = true;
            _newRadius = 20000;

        }

        private void HandleRad3(object sender, EventArgs e)
        {
            rad3.Checked = true;
            _newRadius = 30000;
        }

        private void HandleRange(object sender, EventArgs e)
        {
            // The value is saved before the host's range button is clicked, so anything that
            // button's handler reads from settings already sees the new radius. The host
            // activity's layout must contain a Button with the id rangeButton.
            new SettingsManager().SaveRadius(_newRadius);
            this.Dialog.Cancel();
            Button rangeButton = Activity.FindViewById<Button>(Resource.Id.rangeButton);
            rangeButton.PerformClick();
        }

        private void HandleUndo(object sender, EventArgs e)
        {
            this.Dialog.Cancel();
            
        }

        /// <summary>
        /// Maps the opening radius to its radio. Any value outside the four choices checks radio 0,
        /// but _newRadius keeps that unlisted value until a radio is tapped.
        /// </summary>
        private void CurrentButtonChecked()
        {
            switch (_currentRadius)
            {

                case 5000:
                    rad0.Checked = true;
                    break;
                case 10000:
                    rad1.Checked = true;
                    break;
                case 20000:
                    rad2.Checked = true;
                    break;
                case 30000:
                    rad3.Checked = true;
                    break;
                default:
                    rad0.Checked = true;
                    break;
            }
        }



        
    }
}
