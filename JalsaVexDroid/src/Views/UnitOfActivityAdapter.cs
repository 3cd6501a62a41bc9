/*
 * Feeds the establishment pop-up's ViewPager with one page per entry in parallel string and note
 * arrays. The adapter's page count is the length of the names array, and GetItem takes the entry
 * at the same index from every array, so each array must be at least that long. Each page is a
 * UnitOfActivityFragment whose data travels in its Arguments bundle. OnCreateView reads the bundle
 * back, shortens long texts to fit, and highlights the icon for the note value.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using JalsaVex.Helpers;

using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;

namespace JalsaVex.Droid.Views
{
    class UnitOfActivityAdapter : FragmentPagerAdapter
    {

        /// <summary>
        /// Parallel arrays: index i of each array describes the same establishment.
        /// </summary>
        String[] names;
        String[] typeNames;
        String[] adresses;
        String[] CPVilles;
        Int32[] notes;
        String[] notesTexts;
        String[] dates;
        Context context;

        public UnitOfActivityAdapter(FragmentManager fm, Context context, String[] names, String[] typeNames, String[] adresses, String[] CPVilles, Int32[] notes, String[] notesTexts, String[] dates) : base(fm)
        {
            this.names = names;
            this.typeNames = typeNames;
            this.adresses = adresses;
            this.CPVilles = CPVilles;
            this.notes = notes;
            this.notesTexts = notesTexts;
            this.dates = dates;
            this.context = context;
        }

        public override int Count
        {
            get { return names.Length; }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // FragmentPagerAdapter calls this only when it holds no fragment for the position yet,
            // so each fragment must carry its own data.
            return UnitOfActivityFragment.newInstance(context, names[position], typeNames[position], adresses[position], CPVilles[position], notes[position], notesTexts[position], dates[position]);
        }
    }

    class UnitOfActivityFragment : Android.Support.V4.App.Fragment
    {
        private const string ARG_NAME = "ARG_NAME";
        private const string ARG_TYPENAME = "ARG_TYPENAME";
        private const string ARG_ADRESSE = "ARG_ADRESSE";
        private const string ARG_CPVILLE = "ARG_CPVILLE";
        private const string ARG_NOTE = "ARG_NOTE";
        private const string ARG_NOTETEXT = "ARG_NOTETEXT";
        private const string ARG_DATE = "ARG_DATE";


        /// <summary>
        /// Values go into the Arguments bundle rather than fields, so they survive when the
        /// fragment manager recreates the fragment through its parameterless constructor, for
        /// example after a configuration change.
        /// </summary>
        public static UnitOfActivityFragment newInstance(Context context, string name, string typeName, string adresse, string cpVille, int note, string noteText, string date)
        {
            Bundle bundle = new Bundle();
            bundle.PutInt(ARG_NOTE, note);
            bundle.PutString(ARG_NAME, name);
            bundle.PutString(ARG_TYPENAME, typeName);
            bundle.PutString(ARG_ADRESSE, adresse);
            bundle.PutString(ARG_CPVILLE, cpVille);
            bundle.PutString(ARG_NOTETEXT, noteText);
            bundle.PutString(ARG_DATE, date);

            return new UnitOfActivityFragment() { Arguments = bundle };
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Both fonts are loaded from the assets each time a page view is created.
            var fontTitles = Typeface.CreateFromAsset(this.Context.Assets, "Fonts/Dosis-SemiBold.ttf");
            var font = Typeface.CreateFromAsset(this.Context.Assets, "Fonts/Dosis-Regular.ttf");

            var view = inflater.Inflate(Resource.Layout.unit_of_activity, container, false);
            TextView UnitOfActivityName = (TextView)view.FindViewById(Resource.Id.unitOfActivityName);
            TextView UnitOfActivityType = (TextView)view.FindViewById(Resource.Id.unitOfActivityType);
            TextView UnitOfActivityAdress = (TextView)view.FindViewById(Resource.Id.unitOfActivityAdress);
            TextView UnitOfActivityAdressCP = (TextView)view.FindViewById(Resource.Id.unitOfActivityAdressCP);
            TextView UnitOfActivityNoteText = (TextView)view.FindViewById(Resource.Id.appreciationNote);
            TextView UnitOfActivityDate = (TextView)view.FindViewById(Resource.Id.appreciationDate);

            // The name and the note text use the semi-bold font in bold; the other fields use the
            // regular font.
            UnitOfActivityName.Text = Format50(Arguments.GetString(ARG_NAME));
            UnitOfActivityName.SetTypeface(fontTitles, TypefaceStyle.Bold);

            UnitOfActivityType.Text = Format60(Arguments.GetString(ARG_TYPENAME));
            UnitOfActivityType.SetTypeface(font, TypefaceStyle.Normal);

            UnitOfActivityAdress.Text = Format40(Arguments.GetString(ARG_ADRESSE));
            UnitOfActivityAdress.SetTypeface(font, TypefaceStyle.Normal);

            UnitOfActivityAdressCP.Text = Format40(Arguments.GetString(ARG_CPVILLE));
            UnitOfActivityAdressCP.SetTypeface(font, TypefaceStyle.Normal);

            UnitOfActivityNoteText.Text = Arguments.GetString(ARG_NOTETEXT);
            UnitOfActivityNoteText.SetTypeface(fontTitles, TypefaceStyle.Bold);

            UnitOfActivityDate.Text = OldControls.MaskOldControl(Arguments.GetString(ARG_DATE));
            UnitOfActivityDate.SetTypeface(font, TypefaceStyle.Normal);


            InitNoteIcon(view);
           
            return view;
        }

        /// <summary>
        /// Caps text at 40 characters. Longer text keeps its first 37 characters plus three dots,
        /// so a 45-character address becomes exactly 40. Null becomes an empty string.
        /// </summary>
        private string Format40(string text)
        {
            if (text == null)
            {
                return "";
            }
            if (text.Length > 40)
            {
                text = text.Substring(0, 37) + "...";
                return text;
            }
            return text;
        }

        /// <summary>
        /// Caps names at 50 characters the same way, keeping 47 characters plus three dots. Names
        /// shorter than 29 characters get a leading line break, so a 20-character name starts on
        /// the second line. Names of 29 to 50 characters are left as they are.
        /// </summary>
        private string Format50(string text)
        {
            if (text == null)
            {
                return "";
            }
            if (text.Length > 50)
            {
                text = text.Substring(0, 47) + "...";
                return text;
            }
            if (text.Length < 29)
            {
                text = "\r\n" + text;
                return text;
            }
            return text;
        }

        /// <summary>
        /// Same rule with a 60-character cap: 57 characters plus three dots. Null becomes an empty
        /// string.
        /// </summary>
        private string Format60(string text)
        {
            if (text == null)
            {
                return "";
            }
            if (text.Length > 60)
            {
                text = text.Substring(0, 57) + "...";
                return text;
            }
            return text;
        }

        

        /// <summary>
        /// Notes 1 to 4 each switch one of four icons, unitEx1 to unitEx4, to its selected
        /// drawable. Any other value leaves all four icons as the layout drew them.
        /// </summary>
        private void InitNoteIcon(View view)
        {
            if (Arguments.GetInt(ARG_NOTE) == 1)
            {
                var noteIcon = view.FindViewById<ImageView>(Resource.Id.unitEx1);

                noteIcon.Background = ContextCompat.GetDrawable(view.Context, Resource.Drawable.note_a_selected);
            }
            if (Arguments.GetInt(ARG_NOTE) == 2)
            {       
                var noteIcon = view.FindViewById<ImageView>(Resource.Id.unitEx2);

                noteIcon.Background = ContextCompat.GetDrawable(view.Context, Resource.Drawable.note_b_selected);
            }
            if (Arguments.GetInt(ARG_NOTE) == 3)
            {
                var noteIcon = view.FindViewById<ImageView>(Resource.Id.unitEx3);

                noteIcon.Background = ContextCompat.GetDrawable(view.Context, Resource.Drawable.note_c_selected);
            }
            if (Arguments.GetInt(ARG_NOTE) == 4)
            {
                var noteIcon = view.FindViewById<ImageView>(Resource.Id.unitEx4);
                noteIcon.Background = ContextCompat.GetDrawable(view.Context, Resource.Drawable.note_d_selected);
            }

        }

        /// <summary>
        /// Maps notes 1 to 4 to their French labels; any other value gives an empty string.
        /// </summary>
        private string TextNote(int note)
        {
            if (note == 1)
            {
                return "A corriger";
            }
            if (note == 2)
            {
                return "A améliorer";
            }
            if (note == 3)
            {
                return "Satisfaisant";
            }
            if (note == 4)
            {
                return "Très satisfaisant";
            }

            return "";
            

        }
    }
}
