/*
 * Drives one swipeable UI card. Dragging moves and tilts it within clamped limits, and once |x|
 * passes deadZone the answer for that side slides in. On release the card either flies off, after
 * choiceConfirmed is invoked with -1 or 1, or slides back, while a release with no drag flips it
 * between front and back. ResetCard runs from Start and after each confirm; it snaps the card home
 * and spins it in to reveal the front. Most animations are coroutines stepping once per fixed
 * update, with inputEnabled and canTurn serving as locks while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FMODUnity;
using UnityEngine.Events;
using Doozy.Engine.Settings;
using DG.Tweening;

public class CardController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public bool inputEnabled = true;
    /// <summary>
    /// Scales drag delta by frame time on x, with y using an eighth of it; BackToStartPosition
    /// returns at four times this value per second.
    /// </summary>
    public float dragSpeed = 70f;
    /// <summary>
    /// Local x is clamped to plus or minus this value while dragging.
    /// </summary>
    public float maxHorizontalDistance = 2f;
    /// <summary>
    /// Local y may stray this far above or below the start y while dragging.
    /// </summary>
    public float maxVerticalDistance = 1f;
    public float rotationSpeed = 2.5f;
    /// <summary>
    /// Tilt limit in degrees either side of zero while dragging.
    /// </summary>
    public float maxRotation = 9f;
    /// <summary>
    /// When |local x| exceeds this during a drag, the side is chosen and a release confirms it.
    /// </summary>
    public float deadZone = 90f;

    public float answerSpeed = 100f;
    /// <summary>
    /// Shown and hidden anchored positions of answerBox; ShowAnswers and HideAnswers move between
    /// them at answerSpeed units per second.
    /// </summary>
    Vector3 answerPosition = new Vector3(0, 0f, 0);
    Vector3 answerStartPosition = new Vector3(0f, 190f, 0);
    /// <summary>
    /// ConfirmAnswer flies the card to x = direction times this, at y -850.
    /// </summary>
    public float xOff = 2000f;
    public float confirmSpeed = 4000f;

    [FMODUnity.EventRef]
    public string cardflipSound;
    [FMODUnity.EventRef]
    public string cardslideSound;

    Vector3 startPosition;
    Quaternion startRotation;

    public GameObject gameView;

    public Sprite cardBackgroundSprite;
    public Inker ink;
    public bool dragging;
    public bool canTurn = true;
    public GameObject cardFront;
    public GameObject cardBack;
    public GameObject roleBox;
    public GameObject roleBoxBack;
    /// <summary>
    /// Last chosen side, -1 left or 1 right; it starts at 0, and ResetCard, first run from Start,
    /// turns 0 into 1.
    /// </summary>
    [HideInInspector] public int lastDirection;
    public GameObject answerBox;
    public GameObject rightAnswer;
    public GameObject leftAnswer;
    public GameObject backText;
    public GameObject ghostClicker;
    /// <summary>
    /// True while the drag is past deadZone; OnPointerUp confirms only then.
    /// </summary>
    bool canConfirm;
    /// <summary>
    /// Handle of the running answer box move, kept so MoveAnswerBox can stop it.
    /// </summary>
    Coroutine answerMove;
    public CardEvent choiceConfirmed;
    public UnityEvent resetCard;

    bool canTween;

    void Start()
    {
        // Captured before ResetCard, which snaps back to these values and spins the card in.
        startPosition = transform.localPosition;
        startRotation = transform.rotation;
        ResetCard();
    }

    void Update() 
    {
        // newChar is polled and cleared here, so each time the Inker sets it one looping scale
        // tween starts; a flip stops it in StopTween.
        if(ink.newChar)
        {
            ink.newChar = false;
            TweenCard();
        }
    }

    
    public void OnDrag(PointerEventData eventData)
    {
        // Set before the input check, so a drag while input is locked still keeps the release from
        // counting as a tap.
        dragging = true;
        canTurn = false;
        if (!inputEnabled) return;
        // Example: delta.x 10, deltaTime 0.02 and dragSpeed 70 move x by 14 before clamping;
        // vertical movement is an eighth as fast.
        var xTargetPosition = Mathf.Clamp(transform.localPosition.x + eventData.delta.x * Time.deltaTime * dragSpeed, -maxHorizontalDistance, maxHorizontalDistance);
        var yTargetPosition = Mathf.Clamp(transform.localPosition.y + eventData.delta.y * Time.deltaTime * dragSpeed / 8, startPosition.y - maxVerticalDistance, startPosition.y + maxVerticalDistance);

        float angle = transform.localEulerAngles.z;
        // localEulerAngles.z reads 0 to 360; mapping e.g. 350 to -10 lets the clamp below work on
        // both sides of zero.
        angle = (angle > 180) ? angle - 360 : angle;
        // Dragging right (positive delta) tilts the card clockwise, to negative z.
        var targetAngle = Mathf.Clamp(angle - eventData.delta.x * Time.deltaTime * rotationSpeed, -maxRotation, maxRotation);

        transform.localPosition = new Vector3(xTargetPosition, yTargetPosition, 0);
        transform.localEulerAngles = new Vector3(0, 0, targetAngle);

        if (Mathf.Abs(transform.localPosition.x) > deadZone)
        {
            canConfirm = true;
            var dir = -1;
            if (transform.localPosition.x > 0) {
                dir = 1 ;
            }
            lastDirection = dir;
            // Runs on every drag event; MoveAnswerBox stops the previous box move, so the latest
            // direction wins.
            MoveAnswerBox(ShowAnswers(dir));
        } else {
            canConfirm = false;
            // Hides the answer of the side last shown and slides the box back up.
            MoveAnswerBox(HideAnswers(lastDirection));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
        // A release with no drag since the last release counts as a tap and flips the card.
        if (!dragging && inputEnabled && canTurn)
        {
            RuntimeManager.PlayOneShot(cardflipSound, transform.position);
            StartCoroutine(TurnCardOnTap());
            StartCoroutine(MoveCardSlightly(lastDirection));
            StartCoroutine(ScaleCard(lastDirection));
        }
        
        // StartCoroutine runs TurnCardOnTap up to its first yield, and it calls DisableInput
        // there, so after a tap this block is skipped.
        if (inputEnabled)
        {
            if(canConfirm)
            {
                // Listeners hear the direction before the card starts flying off.
                choiceConfirmed.Invoke(lastDirection);
                StartCoroutine(ConfirmAnswer(lastDirection));
            } else {
                // Rotation and position return in parallel; BackToStartPosition locks input until
                // the card is home.
                StartCoroutine(BackToStartRotation());
                StartCoroutine(BackToStartPosition());
            }
        }

        // Cleared for the next gesture, since OnDrag sets both.
        dragging = false;
        canTurn = true;
    }

    public void DisableInput()
    {
        inputEnabled = false;
    }
    public void EnableInput()
    {
        inputEnabled = true;
    }

    public IEnumerator ShowAnswers(int direction)
    {

        // 1 shows the right answer; any other value, normally -1, shows the left.
        if(direction == 1)
        {
            rightAnswer.SetActive(true);
        } else {
            leftAnswer.SetActive(true);
        }

        Vector3 answerBoxPosition = answerBox.GetComponent<RectTransform>().anchoredPosition3D;
        // Each pass writes the position computed in the previous pass and then steps the local
        // copy, so the rect lags the copy by one step; the loop stops once the rect itself reaches
        // answerPosition. With answerSpeed 100 and a 0.02 s step, each pass moves 2 units.
        do
        {
            answerBox.GetComponent<RectTransform>().anchoredPosition3D = answerBoxPosition;
            answerBoxPosition = Vector3.MoveTowards(answerBoxPosition, answerPosition, answerSpeed * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        } while (answerBox.GetComponent<RectTransform>().anchoredPosition3D != answerPosition);

    
        yield return null;

    }

    public IEnumerator BackToStartPosition()
    {
        // Input stays off until the card is back at startPosition.
        DisableInput();
        do
        {
            
            // With the default dragSpeed of 70 this is 280 units per second.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, startPosition, dragSpeed * 4 * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        } while (transform.localPosition != startPosition);

        
        EnableInput();
        yield return null;
    }
    public IEnumerator BackToStartRotation()
    {
        Quaternion startR;
        // Returns to y 0 when the front shows and y 180 when the back shows, keeping the start x
        // and z, so the card keeps its current face.
        if(cardFront.activeInHierarchy)
        {
            startR = Quaternion.Euler(startRotation.eulerAngles.x, 0, startRotation.eulerAngles.z);
        } else {
            startR = Quaternion.Euler(startRotation.eulerAngles.x, 180, startRotation.eulerAngles.z);
        }

        do
        {   
            
            // Each step covers a tenth of the remaining rotation, so it slows as it closes in; the
            // loop ends once Unity's quaternion inequality reports the two as near enough, and the
            // assignment after it snaps to the exact target.
            transform.rotation = Quaternion.Lerp(transform.rotation, startR, 0.1f);
            yield return new WaitForFixedUpdate();
        } while (transform.rotation != startR);

        transform.rotation = startR;
        yield return null;

    }

    public IEnumerator HideAnswers(int lastDir)
    {
        // Mirrors ShowAnswers: 1 hides the right answer, any other value the left, then the box
        // slides to answerStartPosition.
        if(lastDir == 1)
        {
            rightAnswer.SetActive(false);
        } else {
            leftAnswer.SetActive(false);
        }

        Vector3 answerBoxPosition = answerBox.GetComponent<RectTransform>().anchoredPosition3D;
        do
        {
            answerBox.GetComponent<RectTransform>().anchoredPosition3D = answerBoxPosition;
            answerBoxPosition = Vector3.MoveTowards(answerBoxPosition, answerStartPosition, answerSpeed * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        } while (answerBox.GetComponent<RectTransform>().anchoredPosition3D != answerStartPosition);

    }

    /// <summary>
    /// Starts a move of the answer box after stopping the last one, so only one moves it at a time.
    /// </summary>
    void MoveAnswerBox(IEnumerator move)
    {
        if (answerMove != null) StopCoroutine(answerMove);
        answerMove = StartCoroutine(move);
    }

    IEnumerator SpawnRotation(int direction)
    {
        // Input and tapping stay locked for the whole spin.
        DisableInput();
        canTurn = false;
        bool frontActive = false;
        float speed = 300;
        float finalAngle;
        if(direction == 1) {
            // A full turn of -360 or 360 degrees; the sign sets the spin direction to match the
            // side the last card left by. The turn is counted as an angle, since a rotation of
            // 360 degrees is the start orientation again.
            finalAngle = -360f;
        }
        else {
            finalAngle = 360f;
        }
        float angle = 0;
        do
        {
            angle = Mathf.MoveTowards(angle, finalAngle, Time.deltaTime * speed);
            transform.rotation = Quaternion.Euler(0, angle, 0);
            // eulerAngles.y reads back in 0 to 360, so the +360 turn meets the test at 270 and the
            // -360 turn, read as 360 minus its size, at 90; in both cases the front appears for
            // the last quarter of the turn.
            if(direction == -1 && Mathf.Abs(transform.rotation.eulerAngles.y) >= 270 || direction == 1 && Mathf.Abs(transform.rotation.eulerAngles.y) <= 90)
            {
                // frontActive latches so the swap happens once per spin; the remaining quarter
                // turns at 200 degrees per second instead of 300.
                if(!frontActive) 
                {
                    cardFront.SetActive(true);
                    roleBox.SetActive(true);
                    backText.SetActive(false);
                    cardBack.SetActive(false);
                    roleBoxBack.SetActive(false);
                    frontActive = true;
                    // With the front showing, the hidden back becomes a plain black image with
                    // backText active, so a later tap flip reveals text rather than the card-back
                    // sprite set by ResetCard.
                    cardBack.GetComponent<Image>().sprite = null;
                    backText.SetActive(true);
                    cardBack.GetComponent<Image>().color = Color.black;
                    speed = 200;
                }
            }
            yield return new WaitForFixedUpdate();
        } while (angle != finalAngle);

        // Snapped to identity because the 360-degree turn ends at the same orientation as 0.
        transform.rotation = Quaternion.identity;
        EnableInput();
        canTurn = true;

        yield return null;
    }

    IEnumerator ConfirmAnswer(int dir)
    {
        DisableInput();
        // Example: dir 1 targets (2000, -850) with the default xOff; at confirmSpeed 4000 and a
        // 0.02 s step the card moves 80 units per pass.
        Vector3 targetPosition = new Vector3(dir * xOff, -850, 0f);
        do
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, confirmSpeed * Time.deltaTime);
            // Spins z by dir times rotationSpeed times 52.5 degrees per second (131.25 with the
            // defaults), clamped into 0 to 360.
            var targetAngle = Mathf.Clamp(transform.localEulerAngles.z - dir * Time.deltaTime * rotationSpeed * 52.5f, 0, 360);
            transform.localEulerAngles = new Vector3(0, 0, targetAngle);
            
            yield return new WaitForFixedUpdate();
        } while (transform.localPosition != targetPosition);
        
        // Once off screen, the same card is reset and spun in as the next one.
        ResetCard();
        yield return null;
    }

    void ResetCard()
    {
        
        // MoveCardSlightly multiplies by the direction and loops until |x| reaches 180, so it
        // needs -1 or 1; 0 only occurs before the first reset.
        if(lastDirection == 0) {
            lastDirection = 1;
        }
        cardBack.GetComponent<Image>().color = Color.white;
        cardBack.GetComponent<Image>().sprite = cardBackgroundSprite;
        backText.SetActive(false);
        roleBoxBack.SetActive(false);
        // Slides the answer box back up and hides the answer for lastDirection.
        MoveAnswerBox(HideAnswers(lastDirection));
        cardBack.SetActive(true);
        roleBoxBack.SetActive(true);
        cardFront.SetActive(false);
        // Snaps back to the pose captured in Start before the entry animations run.
        transform.localPosition = startPosition;
        transform.rotation = startRotation;
        canConfirm = false;
        // Nudge, size pulse and spin run together; SpawnRotation keeps input locked until the spin
        // ends.
        StartCoroutine(MoveCardSlightly(lastDirection));
        StartCoroutine(ScaleCard(lastDirection));
        StartCoroutine(SpawnRotation(lastDirection));
        resetCard.Invoke();

        RuntimeManager.PlayOneShot(cardflipSound, transform.position);
    }

    public IEnumerator TurnCardOnTap()
    {
        // Stops the looping scale tween that TweenCard started.
        StopTween();
        DisableInput();
        canTurn = false;
        bool frontActive;
        float speed;
        // Front showing: turn to y 180 and swap to the back once. Back showing: turn to identity
        // and swap to the front.
        if(cardFront.activeInHierarchy)
        {
            DisableInput();
            frontActive = true;
            speed = 300;
            var finalQuaternion = Quaternion.Euler(0, 180f, 0);
            do
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, finalQuaternion, Time.deltaTime * speed);
                // frontActive latches so the swap happens once, after which the turn slows from
                // 300 to 200 degrees per second.
                if(Mathf.Abs(transform.rotation.eulerAngles.y) <= 270 && frontActive)
                {
                    cardFront.SetActive(false);
                    roleBox.SetActive(false);
                    cardBack.SetActive(true);
                    roleBoxBack.SetActive(true);
                    backText.SetActive(true);
                    frontActive = false;
                    speed = 200;
                }
                
                yield return new WaitForFixedUpdate();
            } while (transform.rotation != finalQuaternion);

            // ghostClicker is active while the back faces up and is switched off again when the
            // front returns.
            ghostClicker.SetActive(true);
        } else {
            frontActive = false;
            speed = 300;
            var finalQuaternion = Quaternion.identity;
                do
                {
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, finalQuaternion, Time.deltaTime * speed);
                    if(Mathf.Abs(transform.rotation.eulerAngles.y) >= 270 && !frontActive)
                    {
                        cardFront.SetActive(true);
                        roleBox.SetActive(true);
                        cardBack.SetActive(false);
                        roleBoxBack.SetActive(false);
                        backText.SetActive(false);
                        frontActive = true;
                        speed = 200;
                    }
                    yield return new WaitForFixedUpdate();
                } while (transform.rotation != finalQuaternion);

        // Snaps exactly to identity, since the loop ends on Unity's approximate quaternion
        // equality.
        transform.rotation = Quaternion.identity;
        ghostClicker.SetActive(false);
        }

        EnableInput();
        canTurn = true;

        yield return null;
    }

    /// <summary>
    /// Starts the same flip and entry motions as a tap, without the sound or the input and canTurn
    /// checks in OnPointerUp.
    /// </summary>
    public void Turn()
    {
        StartCoroutine(MoveCardSlightly(lastDirection));
            StartCoroutine(ScaleCard(lastDirection));
            StartCoroutine(TurnCardOnTap());
    }

    /// <summary>
    /// Size pulse: width and height grow at 400 units per second until width reaches 700, then
    /// shrink at 300 until width is 580 or less, then snap to 580 by 780. From a width of 580 that
    /// is about 0.3 s up and 0.4 s down.
    /// </summary>
    IEnumerator ScaleCard(int direction) 
    {
        float speed = 400;
        
        RectTransform cardTransform = GetComponent<RectTransform>();
        do
        {
            cardTransform.sizeDelta += new Vector2(Time.deltaTime * speed, Time.deltaTime * speed);
            yield return new WaitForFixedUpdate();
        } while (cardTransform.sizeDelta.x < 700);

        speed = 300;
        do
        {
            cardTransform.sizeDelta -= new Vector2(Time.deltaTime * speed, Time.deltaTime * speed);
            yield return new WaitForFixedUpdate();
        } while (cardTransform.sizeDelta.x > 580);

        cardTransform.sizeDelta = new Vector2(580, 780);
        yield return null;
    }

    /// <summary>
    /// Nudge toward direction: x runs at 1800 units per second until |x| reaches 180 (0.1 s from
    /// 0), then returns at 300 per second until it crosses 0 (0.6 s), after which gameView shakes
    /// and x snaps to exactly 0.
    /// </summary>
    IEnumerator MoveCardSlightly(int direction)
    {
        float speed = 1800;
        do 
        {
            transform.localPosition += new Vector3(Time.deltaTime * speed * direction, 0, 0);
            yield return new WaitForFixedUpdate();
        } while (Mathf.Abs(transform.localPosition.x) < 180);

        speed = 300;
        
        do 
        {
            transform.localPosition -= new Vector3(Time.deltaTime * speed * direction, 0, 0);
            yield return new WaitForFixedUpdate();
        } while (
            (direction == 1 && transform.localPosition.x > 0) 
            || (direction == -1 && transform.localPosition.x < 0));
        
        // DOTween shake of gameView for 0.2 s with strength 9.5 and 3 vibrations, snapping to
        // whole values.
        gameView.transform.DOShakePosition(0.2f, 9.5f, 3, 0f, true);
        transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
        yield return null;
    }

    void TweenCard()
    {
        // Loops forever, scaling to 1.1 over 1.5 s and back, until StopTween kills it.
        transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1.5f).SetLoops(-1, LoopType.Yoyo);
    }

    void StopTween()
    {
        // Stops this card's scale loop only, putting the card back at its size before the loop.
        transform.DORewind();
        transform.DOKill();
    }
}
