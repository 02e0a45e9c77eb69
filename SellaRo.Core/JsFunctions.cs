/*
 * Enumerates eleven function names in camelCase. The member spelling matters: renaming a member
 * changes the text its ToString returns.
 */
namespace SellaRo.Core
{
    public enum JsFunctions
    {
        lockScreenToPortraitMode,
        getGameImageLocalUrl,
        alert,
        onLoadFinished,
        onUserLoggedIn,
        onGameMessagesCountChanged,
        openUrlInBrowser,
        redirectToUrl,
        setQueueStatus,
        toastMessage,
        registerNotificationToken
    }
}
