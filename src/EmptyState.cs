/*
 * A state that does nothing. GameManager.Init pushes it so the stack has a top state to switch
 * away from.
 */
public class EmptyState : AState
{
}
