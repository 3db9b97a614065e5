/*
 * Lets pages switch views and reach the shared LoginHelper.
 */
namespace FentaRel
{
    public interface ILoginManager
    {
        void ShowMainPage();
        void ShowLoginPage();

        LoginHelper GetLoginHelper();
    }
}
