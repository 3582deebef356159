// Stand-in for CustomUIControls.TaskbarNotifier, which no package registry serves. The notifier
// only constructs one (MSPA.tl), so nothing more is here.
namespace CustomUIControls
{
    public class TaskbarNotifier
    {
    }
}
