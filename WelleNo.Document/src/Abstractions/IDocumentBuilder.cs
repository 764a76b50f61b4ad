/*
 * Chainable contract in which each setter returns the builder itself, and Build ends the chain
 * with an IDocumentProcessor of the same T.
 */
namespace WelleNo.Document.Abstractions
{
    public interface IDocumentBuilder<T> where T : class
    {
        IDocumentBuilder<T> SetTemplate(string file);

        IDocumentBuilder<T> FillData(T data);

        IDocumentBuilder<T> SetOptions(DocumentOptions options);

        IDocumentProcessor<T> Build();
    }
}
