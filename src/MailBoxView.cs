/*
 * The mailbox in the room: a tappable scene view that adds nothing to the base view.
 */
public class MailBoxView : BaseView<MailBoxView>
{
}
