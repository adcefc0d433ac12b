/*
 * Handles drags on the card's back in character view, moving cardTransf with the drag settings
 * read from the CardController. A tap, when input and turning are allowed, calls card.Turn and
 * deactivates this object. A release after a drag springs the card back to its start pose. It
 * shares the card's dragging flag, so taps and drags are told apart the same way as on the card
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using FMODUnity;

public class RotateAgain : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{

    //Dragging in character view to return to story
    public GameObject cardTransf;
    public CardController card;
    Vector3 startPosition;
    Quaternion startRotation;

    [EventRef]
    public string cardflipSound;

    private void Start()
    {
        startPosition = cardTransf.transform.localPosition;
        startRotation = cardTransf.transform.rotation;
    }

    public void OnDrag(PointerEventData eventData)
    {
        card.dragging = true;

        float x = Mathf.Clamp(cardTransf.transform.localPosition.x + ((eventData.delta.x) * Time.deltaTime * card.dragSpeed), -card.maxHorizontalDistance, card.maxHorizontalDistance);
        // The drag is clamped to 180 units around the start height.
        float y = Mathf.Clamp(cardTransf.transform.localPosition.y + ((eventData.delta.y) * Time.deltaTime * card.dragSpeed) / 8f, startPosition.y - 180, startPosition.y + 180);

        float currentOffset = cardTransf.transform.localEulerAngles.z;
        currentOffset = currentOffset > 180 ? currentOffset - 360 : currentOffset;

        // Tilt is added here, the opposite sign to the tutorial controller's drag. Yaw is held at
        // 180 so the card stays turned to its back.
        float r = Mathf.Clamp(currentOffset + (eventData.delta.x) * Time.deltaTime * card.rotationSpeed, -card.maxRotation, card.maxRotation);



        cardTransf.transform.localPosition = new Vector3(x, y);
        cardTransf.transform.localEulerAngles = new Vector3(0, 180, r);
    }

    
    public void OnPointerDown(PointerEventData eventData)
    {
        // The flip sound plays on every press, including presses that turn into drags.
        RuntimeManager.PlayOneShot(cardflipSound, transform.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {

        if (!card.dragging && card.inputEnabled && card.canTurn)
            {
                card.Turn();
            // Deactivating this object after the turn also ends any of its coroutines that are
            // still running.
            gameObject.SetActive(false);
            }
        else if (card.inputEnabled)
        {
            StartCoroutine(BackToStartR());
            StartCoroutine(BackToStartP());
        }

        card.dragging = false;


    }
    

    /// <summary>
    /// Eases a tenth of the way back to yaw 180 each fixed step, then sets the rotation exactly
    /// once Unity's approximate equality is met.
    /// </summary>
    IEnumerator BackToStartR()
    {

        Quaternion startR = Quaternion.Euler(startRotation.eulerAngles.x, 180f, startRotation.eulerAngles.z);


        do
        {
            cardTransf.transform.rotation = Quaternion.Lerp(cardTransf.transform.rotation, startR, 0.1f);

            yield return new WaitForFixedUpdate();

        } while (cardTransf.transform.rotation != startR);


        cardTransf.transform.rotation = startR;
        yield return null;
    }

    /// <summary>
    /// Unlike the controller's own spring-back, this one leaves the input flags untouched.
    /// </summary>
    IEnumerator BackToStartP()
    {
        do
        {
            cardTransf.transform.localPosition = Vector3.MoveTowards(cardTransf.transform.localPosition, startPosition, card.dragSpeed * 4f * Time.deltaTime);

            yield return new WaitForFixedUpdate();

        } while (cardTransf.transform.localPosition != startPosition);

        yield return null;

    }
}
