/*
 * A tappable scene view that adds nothing to the base view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

public class JournalBookView : BaseView<JournalBookView>
{
}
