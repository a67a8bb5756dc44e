/*
 * Identifier, person and organization for a document's author.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class Author_
    {
        public RootExtension_ Id { get; set; }
        public Person_ Person { get; set; }
        public Organization_ Organization { get; set; }
    }
}
