/*
 * Holds the fixed French texts of an information page about food hygiene inspection results, each
 * wrapped as an AlimText. GetAllStartedText returns the three opening paragraphs in order, ending
 * with the question that the four hygiene-level texts answer. The HygieneLevelA to D,
 * MultiActivity, ProductionTransformation and EndText properties supply the remaining pieces one
 * at a time. Every text here is tagged Paragraph, and every call builds new objects, so callers
 * share no state.
 */
using System;
using System.Collections.Generic;

namespace JalsaVex.Business
{
    /// <summary>
    /// A string paired with an AlimTextEnum kind; nothing in this file sets a kind other than
    /// Paragraph.
    /// </summary>
    public class AlimText
    {
        public string Text { get; set; }
        public AlimTextEnum Type { get; set; }
    }

    public static class Infos
    {
        /// <summary>
        /// Builds a new list on each call, so a caller may add to it or reorder it freely. The last
        /// entry is a question introducing the hygiene levels, whose answers come from the separate
        /// properties below rather than from this list.
        /// </summary>
        public static List<AlimText> GetAllStartedText()
        {
            var listText = new List<AlimText>();
            listText.Add(new AlimText() { Text = "Bienvenue dans l’application « Alim’confiance » !", Type = AlimTextEnum.Paragraph });
            listText.Add(new AlimText() { Text = "Cette application vous permet d’accéder aux résultats des contrôles officiels réalisés en sécurité sanitaire des aliments tout au long de la chaîne alimentaire et ainsi de connaître le niveau d’hygiène des établissements de production, de transformation et de distribution de vos produits alimentaires. Par ailleurs, vous pouvez également consulter le niveau de maîtrise sanitaire des abattoirs. Cette information est accessible à l’aide de la fenêtre de recherche de l’application ou de la carte interactive pour les établissements de remise directe (restaurants, métiers de bouche, distributeurs) et de restauration collective.", Type = AlimTextEnum.Paragraph });
            listText.Add(new AlimText() { Text = "Que signifient les mentions relatives à chaque niveau d’hygiène ?", Type = AlimTextEnum.Paragraph });

            return listText;
        }

        /// <summary>
        /// The four levels run from A, very satisfactory with at most minor nonconformities, down
        /// to D, which needs urgent correction and for which closure or suspension is ordered. Each
        /// getter returns a fresh instance on every read, so changing one returned object does not
        /// alter later reads.
        /// </summary>
        public static AlimText HygieneLevelA
        {
            get
            {
                return new AlimText() { Text = "Niveau d'hygiène très satisfaisant : établissements ne présentant pas de non-conformité, ou présentant uniquement des non-conformités mineures", Type = AlimTextEnum.Paragraph };
            }
        }

        public static AlimText HygieneLevelB
        {
            get
            {
                return new AlimText() { Text = "Niveau d'hygiène satisfaisant : établissements présentant des non-conformités qui ne justifient pas l’adoption de mesures de police administrative mais auxquels l’autorité administrative adresse un courrier de rappel de la réglementation", Type = AlimTextEnum.Paragraph };
            }
        }

        public static AlimText HygieneLevelC
        {
            get
            {
                return new AlimText() { Text = "Niveau d'hygiène à améliorer : établissements dont l'exploitant a été mis en demeure de procéder à des mesures correctives dans un délai fixé par l'autorité administrative", Type = AlimTextEnum.Paragraph };
            }
        }

        public static AlimText HygieneLevelD
        {
            get
            {
                return new AlimText() { Text = "Niveau d'hygiène à corriger de manière urgente : établissements présentant des non-conformités susceptibles de mettre en danger la santé du consommateur et pour lesquels l'autorité administrative ordonne la fermeture administrative ou le retrait ou la suspension de l'agrément sanitaire.", Type = AlimTextEnum.Paragraph };
            }
        }

        public static AlimText MultiActivity
        {
            get
            {
                return new AlimText() { Text = "Multi-activité : ce pictogramme correspond aux établissements qui ont plusieurs activités. Exemple : boucherie-charcuterie et traiteur.", Type = AlimTextEnum.Paragraph };
            }
        }

        public static AlimText ProductionTransformation
        {
            get
            {
                return new AlimText() { Text = "Production/Transformation : ce pictogramme correspond aux établissements agroalimentaires de production et de transformation des denrées alimentaires.", Type = AlimTextEnum.Paragraph };
            }
        }

        /// <summary>
        /// Ends with a colon that introduces further material; nothing after it is provided here,
        /// so the caller must supply what follows.
        /// </summary>
        public static AlimText EndText
        {
            get
            {
                return new AlimText() { Text = "Pour plus d’informations, vous pouvez consulter :", Type = AlimTextEnum.Paragraph };
            }
        }
    }
}
