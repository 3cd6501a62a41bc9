/*
 * Four text kinds; LastParagraph closes each section that GetAllText builds.
 */
namespace JalsaVex.Business
{
    public enum AlimTextEnum
    {
      Title,
      SubTitle,
      Paragraph,
      LastParagraph
    }
}
