/*
 * Supplies fixed display text and plain data holders. GetAllText builds a fresh ordered list of
 * AlimText entries on every call. In that list each numbered section opens with a Title, may hold
 * SubTitle entries, and always ends with a LastParagraph, so the order of the entries is the
 * reading order. MapState is a bag of settable map and search values with no logic of its own.
 * SummaryActivity adds the four search inputs to a UnitOfActivity and can flatten a fixed subset
 * of its values into string keys and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalsaVex.Business
{
    /// <summary>
    /// Holds no state, and its one method builds a new list each time, so a caller may add to or
    /// remove from the returned list without changing later results.
    /// </summary>
    public static class CGU
    {
        /// <summary>
        /// Builds the content section by section with no branching, so the result always has the
        /// same 40 entries. For example, section 5 runs one Title, four Paragraph entries and then
        /// a LastParagraph. Some Text values contain \n, so one entry can span several lines, while
        /// each bullet point is a separate Paragraph entry.
        /// </summary>
        public static List<AlimText> GetAllText()
        {
            var texts = new List<AlimText>();

            texts.Add(new AlimText() { Text = "1- DESCRIPTION DE L'APPLICATION", Type = AlimTextEnum.Title  });
            texts.Add(new AlimText() { Text = "ALIM’CONFIANCE est une application mobile gouvernementale officielle du ministère de l’Agriculture pour smartphones fonctionnant sous Windows Phone.\nALIM’CONFIANCE est une application gratuite qui permet de connaître les résultats des contrôles officiels réalisés en sécurité sanitaire des aliments tout au long de la chaîne alimentaire.\nL'application mobile ALIM’CONFIANCE permet de connaître le niveau d’hygiène des établissements de production, de transformation et de distribution des produits alimentaires." , Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "La liste des fonctionnalités de l'Application est susceptible d'évoluer, le ministère de l'Agriculture se réservant la possibilité d'ajouter ou supprimer des services.", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "L'application est disponible en français.", Type = AlimTextEnum.LastParagraph });

            texts.Add(new AlimText() { Text = "2- MENTIONS LEGALES :", Type = AlimTextEnum.Title });
            texts.Add(new AlimText() { Text = "En installant et en utilisant l'application ALIM’CONFIANCE (ci-après nommée \"l'Application\"), l'Utilisateur est réputé avoir pris connaissance et accepté sans réserve les présentes conditions générales d'utilisation. Celles-ci étant susceptibles d'évoluer, l'Utilisateur est invité à les consulter régulièrement, toute nouvelle version lui étant immédiatement opposable.\nL'application mobile ALIM’CONFIANCE est éditée par le ministère de l'Agriculture.", Type = AlimTextEnum.LastParagraph });

            texts.Add(new AlimText() { Text = "3- DEFINITIONS ET OBJET :", Type = AlimTextEnum.Title });
            texts.Add(new AlimText() { Text = "Les présentes conditions générales ont pour objet de définir, d'une part, les modalités d'utilisation de l'application mobile ALIM’CONFIANCE et, d'autre part, les conditions d'accès aux services proposés par l'Administration à l'Utilisateur.\nLes termes suivants, utilisés dans les présentes Conditions Générales ont la signification suivante :", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "\"ALIM’CONFIANCE\" désigne la présente Application mobile téléchargeable depuis le Windows Store et qui regroupe les services proposés par le ministère de l'Agriculture ;", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "\"Conditions Générales\" désigne les présentes Conditions Générales d'Utilisation de l'application mobile ALIM’CONFIANCE ;", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "\"Partie\" désigne individuellement l'Utilisateur ou le ministère de l'Agriculture et \"les Parties\" collectivement l'Utilisateur et le ministère de l'Agriculture ;", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "\"Service\" désigne toute prestation de service proposée par le ministère de l'Agriculture sur l'application mobile ALIM’CONFIANCE ;", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "\"Utilisateur\" désigne toute personne physique majeure ayant la capacité juridique de contracter ou toute personne morale qui installe, consulte l'application, utilise les services proposés par l'application ALIM’CONFIANCE.", Type = AlimTextEnum.LastParagraph });

            texts.Add(new AlimText() { Text = "4- RESPONSABILITE", Type = AlimTextEnum.Title });
            // Section 4 is split by two SubTitle entries, and the first subsection ends on a plain
            // Paragraph. LastParagraph therefore marks the end of the whole numbered section, not
            // the end of each subsection.
            texts.Add(new AlimText() { Text = "4.1 UTILISATION DE L'APPLICATION MOBILE ALIM’CONFIANCE", Type = AlimTextEnum.SubTitle });
            texts.Add(new AlimText() { Text = "Le ministère de l'Agriculture n'émet aucune garantie de performance de l'application mobile ALIM’CONFIANCE et de disponibilité des services.", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "La responsabilité du ministère de l'Agriculture ne saurait être engagée pour tout dommage ou préjudice direct ou indirect, de quelque nature que ce soit, subi par l'utilisateur du fait :", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "• de l'utilisation de l'application mobile ALIM’CONFIANCE", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "• du contenu et/ou de l'utilisation de sites liés à l'application mobile ALIM’CONFIANCE ou auxquels les utilisateurs pourraient avoir accès via ladite application", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "• de l'impossibilité d'accéder à l'application mobile ALIM’CONFIANCE", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "• des erreurs, omissions, modifications et/ou mise à jour de l'application mobile ALIM’CONFIANCE.", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "L'Application mobile ALIM’CONFIANCE ne conserve pas les données de géolocalisation des utilisateurs.", Type = AlimTextEnum.Paragraph });

            texts.Add(new AlimText() { Text = "4.2 FRAIS DE CONNEXION", Type = AlimTextEnum.SubTitle });
            texts.Add(new AlimText() { Text = "L'Utilisateur reconnaît et accepte que l'accès aux services nécessitant une connexion internet puisse générer des frais qui demeurent entièrement à sa charge, les droits et obligations découlant de sa relation contractuelle avec son opérateur de téléphonie mobile s'appliquant lors de l'utilisation de l'Application.", Type = AlimTextEnum.LastParagraph });

            texts.Add(new AlimText() { Text = "5- DISPONIBILITE", Type = AlimTextEnum.Title });
            texts.Add(new AlimText() { Text = "L'Application est proposée pour les terminaux mobiles ou tablettes utilisant le système d'exploitation Windows Phone.", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "Les configurations minimales requises permettant le fonctionnement du service sont :", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "• système d'exploitation (version minimum) : WP8.1 ;", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "• un dispositif permettant d'accéder à internet (via Wifi ou 3G/4G).", Type = AlimTextEnum.Paragraph });
            texts.Add(new AlimText() { Text = "Le ministère de l'Agriculture mettra tout en œuvre afin de s'assurer que l'Application soit disponible à tout moment. Néanmoins l'Utilisateur déclare être parfaitement informé que certaines fonctionnalités de l'Application sont fournies au moyen d'Internet et de réseaux mobiles et que la disponibilité desdits réseaux conditionne l'accès à ces fonctionnalités. Ainsi, le ministère de l'Agriculture sera dégagé de toute responsabilité en cas d'indisponibilité du Service pour quelque raison que ce soit.", Type = AlimTextEnum.LastParagraph });

            texts.Add(new AlimText() { Text = "6- ENQUETE DE SATISFACTION", Type = AlimTextEnum.Title });
            texts.Add(new AlimText() { Text = "Soucieux de la satisfaction de ses utilisateurs, le ministère de l'Agriculture pourra proposer des enquêtes dans le but d'améliorer constamment l'utilisation et les services numériques de l'application ALIM’CONFIANCE.", Type = AlimTextEnum.LastParagraph });

            texts.Add(new AlimText() { Text = "7- PROPRIETE INTELLECTUELLE", Type = AlimTextEnum.Title });
            texts.Add(new AlimText() { Text = "Les images, textes, programmes, marques, logos et autres composants de l'application mobile ALIM’CONFIANCE sont protégés par des droits de propriété intellectuelle. Toute représentation totale ou partielle de l'application mobile ALIM’CONFIANCE et de son contenu, par quelques procédés que ce soient, sans autorisation préalable et expresse du ministère de l'Agriculture est interdite et constitutive de contrefaçon au sens des articles L. 335-2 et suivants du code de la propriété intellectuelle.", Type = AlimTextEnum.LastParagraph });

            texts.Add(new AlimText() { Text = "8- LOI APPLICABLE ET ATTRIBUTION DE JURIDICTION", Type = AlimTextEnum.Title });
            texts.Add(new AlimText() { Text = "Les présentes conditions générales sont soumises au droit français en cas de litige concernant leur formation, leur interprétation et leur exécution, les Parties conviennent de rechercher une solution amiable. En cas de non résolution du litige à l'amiable, les Parties soumettront ledit litige à l'appréciation des tribunaux français compétents. Lorsque l'Utilisateur est une personne morale, les Parties conviennent que tout litige relatif à la formation, l'interprétation, l'exécution des conditions générales est de la compétence exclusive du Tribunal de grande instance de Paris (France).", Type = AlimTextEnum.LastParagraph });

            return texts;
        }
    }

    /// <summary>
    /// Only plain auto-properties with no checks, so nothing keeps them consistent; for example,
    /// SearchAroundPosition can hold a value while IsSearchAround is false.
    /// </summary>
    public class MapState
    {
        public bool IsSearchConfirmed { get; set; }
        public bool IsSearchAround { get; set; }
        public bool IsButtonSearchVisible { get; set; }
        public bool IsTapSearch { get; set; }
        public bool IsRestoreMapState { get; set; }
        public int Zoom { get; set; }
        public Services.Position MapCenter { get; set; }
        public Services.Position SearchAroundPosition { get; set; }
        /// <summary>
        /// PoiSource and Filters store whatever sequence is assigned; if that sequence is a
        /// deferred LINQ query, every enumeration runs it again.
        /// </summary>
        public IEnumerable<JalsaVexModel.POI> PoiSource { get; set; }
        public double Heading { get; set; }
        public IEnumerable<JalsaVex.DesignModels.FilterItem> Filters { get; set; }
        public string FilterTextButton { get; set; }
    }

    /// <summary>
    /// Extends UnitOfActivity with the four strings a search was made with, so a result keeps both
    /// the activity data and the inputs that found it.
    /// </summary>
    public class SummaryActivity : JalsaVexModel.UnitOfActivity
    {
        public string SiretSearched { get; set; }
        public string NameSearched { get; set; }
        public string ZipSearched { get; set; }
        public string CitySearched { get; set; }

        /// <summary>
        /// Leaves the four searched strings null and every inherited member as base() sets it.
        /// </summary>
        public SummaryActivity() : base() { }

        /// <summary>
        /// After base() runs, assigns the eleven listed members from activity one at a time, and
        /// any inherited member not listed keeps what base() set. activity must not be null, or the
        /// first read throws NullReferenceException. The four searched strings are stored as
        /// passed, null included.
        /// </summary>
        public SummaryActivity(JalsaVexModel.UnitOfActivity activity, string siretSearched, string nameSearched, string zipSearched, string citySearched) : base()
        {
            this.Activities = activity.Activities;
            this.Address = activity.Address;
            this.Agreement = activity.Agreement;
            this.AuditedAt = activity.AuditedAt;
            this.City = activity.City;
            this.Evaluation = activity.Evaluation;
            this.ExtractionDate = activity.ExtractionDate;
            this.Name = activity.Name;
            this.PostalCode = activity.PostalCode;
            this.Type = activity.Type;
            this.UACode = activity.UACode;
            this.SiretSearched = siretSearched;
            this.NameSearched = nameSearched;
            this.ZipSearched = zipSearched;
            this.CitySearched = citySearched;
        }

        /// <summary>
        /// Builds a new dictionary on each call with nine fixed keys plus one key per activity, for
        /// example 11 entries when there are two activities. Nested values use dotted keys and list
        /// items use indexed keys. ExtractionDate, Type and the four searched strings are left out.
        /// Null string members are stored as null values, but a null Evaluation or Activities
        /// throws NullReferenceException partway through.
        /// </summary>
        public IDictionary<string,string> ToSimplePropertyDictionary()
        {
            IDictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(new KeyValuePair<string, string> ("Address", this.Address));
            dict.Add(new KeyValuePair<string, string> ("Agreement", this.Agreement));
            // The custom format puts the day first, with two digits each for day and month and
            // four for the year.
            dict.Add(new KeyValuePair<string, string> ("AuditedAt", this.AuditedAt.ToString("dd/MM/yyyy")));
            dict.Add(new KeyValuePair<string, string> ("City", this.City));
            dict.Add(new KeyValuePair<string, string> ("Name", this.Name));
            dict.Add(new KeyValuePair<string, string> ("PostalCode", this.PostalCode));
            dict.Add(new KeyValuePair<string, string> ("UACode", this.UACode));
            dict.Add(new KeyValuePair<string, string> ("Evaluation.Name", this.Evaluation.Name));
            dict.Add(new KeyValuePair<string, string> ("Evaluation.Type", this.Evaluation.Type.ToString()));
            // index++ reads the value before incrementing it, so the first activity gets
            // Activities[0], the second Activities[1], and an empty list adds no such keys.
            int index = 0;
            foreach (var act in this.Activities)
            {
                // The position is counted, so two equal activity strings still get their own keys.
                dict.Add(new KeyValuePair<string, string>("Activities[" + index++ + "]", act));
            }
            return dict;
        }
    }
}
