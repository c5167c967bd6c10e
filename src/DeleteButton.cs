/*
 * Two-step delete control. The first selection swaps the delete label for a confirm label, and the
 * second invokes onConfirmed and goes back to the delete state. Moving the pointer off the button
 * always cancels back to delete.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeleteButton : MonoBehaviour, IPointerExitHandler
{
    [SerializeField]
    private HoverLabel deleteLabel;

    [SerializeField]
    private HoverLabel confirmLabel;

    [SerializeField]
    private EventTrigger.TriggerEvent onConfirmed;

    private State state;

    private enum State { Delete, Confirm }

    private void Start()
    {
        SetState(State.Delete);
    }

    public void OnSelected()
    {
        switch (state)
        {
            case State.Delete:
                SetState(State.Confirm);

                break;

            case State.Confirm:
                // Listeners receive null as their event data.
                onConfirmed.Invoke(null);
                SetState(State.Delete);
                break;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetState(State.Delete);
    }

    private void SetState(State state)
    {
        switch (state)
        {
            case State.Delete:
                deleteLabel.Active = true;
                confirmLabel.Active = false;
                break;

            case State.Confirm:
                deleteLabel.Active = false;
                confirmLabel.Active = true;
                break;
        }
        // Both labels are set on each call, so exactly one of them is active after any state
        // change.
        this.state = state;
    }
}
