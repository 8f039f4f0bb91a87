/*
 * Carries an interaction request's context and, optionally, a callback that receives an
 * IConfirmContext; the single-argument constructor leaves Callback null.
 */
namespace RoleSettingApp.Interactions;

public class InteractionRequestEventArgs : EventArgs
{
    public InteractionRequestEventArgs(IContext context, Action<IConfirmContext> callback)
    {
        Context = context;
        Callback = callback;
    }

    public InteractionRequestEventArgs(IContext context)
    {
        Context = context;
    }

    public IContext Context { private set; get; }

    public Action<IConfirmContext> Callback { private set; get; }
}
