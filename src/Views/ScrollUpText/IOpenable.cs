/*
 * Opens with any number of untyped options the implementer interprets.
 */
namespace TelneMex.Views.ScrollUpText
{
    public interface IOpenable
    {
        void Open(params object[] options);
    }
}
