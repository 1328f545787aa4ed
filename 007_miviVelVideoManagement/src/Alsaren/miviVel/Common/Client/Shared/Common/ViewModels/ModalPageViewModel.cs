using miviVel.Video.Management.ViewModels;

namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;

/// <summary>
/// A base class for models that are presented as a modal dialog.
/// </summary>
public abstract class ModalPageViewModel: BasePageViewModel
{
    /// <summary>
    /// The command to execute if the modal is closed with a result of 'Submit'.
    /// </summary>
    public ButtonCommand SubmitCommand { get; protected set; }

    /// <summary>
    /// The result that this modal would return to its parent.
    /// </summary>
    public ModalPageResult Result { get; protected set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    protected ModalPageViewModel()
    {
        // The label "Submit" is passed along with the handler; the command runs
        // OnExecuteSubmitCommand, which can be overridden.
        SubmitCommand = new ButtonCommand(OnExecuteSubmitCommand, "Submit");
    }

    /// <summary>
    /// Executes the submit command.
    /// </summary>
    protected virtual void OnExecuteSubmitCommand(object o)
    {
        // Result must be set before the close request so that whatever handles the close reads
        // Submit rather than the previous value.
        Result = ModalPageResult.Submit;
        OnClosedRequest();     
    }

    /// <summary>
    /// Executes the close command.
    /// </summary>
    protected override void OnExecuteClose(object o)
    {
        // Result is set before the base close runs, so listeners see Close and not a stale Submit.
        Result = ModalPageResult.Close;
        base.OnExecuteClose(o);
    }
}
