/*
 * Exposes five fixed tutorial headings, all typed Title. Each property read builds a new AlimText,
 * so changing a returned object never affects later reads of the same heading.
 */
namespace JalsaVex.Business
{
    public static class TutoTitres
    {
        public static AlimText Titre0 { get { return new AlimText() { Text = "BIENVENUE SUR", Type = AlimTextEnum.Title }; }  }
         public static AlimText Titre1 { get { return new AlimText() { Text = "LE DETAIL D'UN ETABLISSEMENT", Type = AlimTextEnum.Title }; } }
         public static AlimText Titre2 { get { return new AlimText() { Text = "LES FILTRES", Type = AlimTextEnum.Title }; } }
         public static AlimText Titre3 { get { return new AlimText() { Text = "LE REGLAGE DU RAYON", Type = AlimTextEnum.Title }; } }
         public static AlimText Titre4 { get { return new AlimText() { Text = "LA RECHERCHE", Type = AlimTextEnum.Title }; } }
    }
}
