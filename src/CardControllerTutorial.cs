/*
 * Drives the tutorial card. Drags move and tilt it, a tap flips it between front and back, and a
 * release past the dead zone sends it off to confirm an answer. Every motion runs in a coroutine
 * that steps once per fixed update. The inputEnabled and canTurn flags these coroutines toggle
 * stop a new gesture from starting while an animation is still running. Dragging records
 * lastDirection, which the tap animations and the confirmation reuse. Confirming right hands over
 * to the main card and starts the Ink story through Inker, while confirming left quits the
 * application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using FMODUnity;

public class CardControllerTutorial : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{

    /*
    Handles the card design, rotation and animation relative to player input. The animations are handled by coroutines.
    */
    
    // GLOBAL VARIABLES

    public bool inputEnabled= true;
    /// <summary>
    /// Scales the pointer delta into local units per second. A 10-pixel delta over a 0.02 s frame
    /// moves the card 10 × 0.02 × 70 = 14 units.
    /// </summary>
    public float dragSpeed = 70f;
    /// <summary>
    /// Horizontal clamp for drags. It must exceed deadZone, or the card can never be dragged far
    /// enough to arm a confirmation.
    /// </summary>
    public float maxHorizontalDistance = 2f;
    /// <summary>
    /// Vertical clamp, measured around the start height rather than around zero.
    /// </summary>
    public float maxVerticalDistance = 1f;
    /// <summary>
    /// Degrees of tilt per unit of horizontal pointer delta per second. ConfirmAnswer reuses it,
    /// scaled by 52.5.
    /// </summary>
    public float rotationSpeed = 2.5f;
    /// <summary>
    /// Tilt limit in degrees on either side of upright while dragging.
    /// </summary>
    public float maxRotation = 9f;

    /// <summary>
    /// Distance from centre in local x past which a release confirms the answer instead of
    /// springing the card back.
    /// </summary>
    public float deadZone = 90f;
    /// <summary>
    /// Units per second for the answer box. At 100, the 190-unit trip between the hidden and shown
    /// positions takes 1.9 s.
    /// </summary>
    public float answerSpeed = 100f;
    /// <summary>
    /// Target position for the answer box when shown.
    /// </summary>
    Vector3 answerPosition = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Target position for the answer box when hidden, 190 units above the shown position.
    /// </summary>
    Vector3 answerStartPosition = new Vector3(0f, 190f, 0f);
    /// <summary>
    /// Horizontal distance the card flies to on confirmation, multiplied by the swipe direction.
    /// </summary>
    public float xOff = 2000f;
    public float confirmSpeed = 4000f;
    /// <summary>
    /// Cleared while a flip or spawn spin runs so a tap cannot start a second one.
    /// RotateAgainTutorial reads it too.
    /// </summary>
    public bool canTurn = true;
    /// <summary>
    /// Set by OnDrag while the card is past the dead zone and read on release.
    /// </summary>
    private bool canConfirm = false;
    /// <summary>
    /// The coroutine currently moving the answer box, kept so MoveAnswerBox can stop it.
    /// </summary>
    private Coroutine answerMove;
    /// <summary>
    /// +1 for right and -1 for left. It is updated each time a drag ends up past the dead zone.
    /// </summary>
    [HideInInspector]
    public int lastDirection;

    public GameObject answerBox;
    public GameObject rightAnswer, leftAnswer;
    public GameObject gameView;
    public GameObject backText;
    public GameObject ghostClicker;
    /// <summary>
    /// Main game card, enabled when the tutorial hands over.
    /// </summary>
    public GameObject card;
    /// <summary>
    /// Story box of the main game, shown on hand-over in place of storyBoxTutorial.
    /// </summary>
    public GameObject storyBox;
    public GameObject storyBoxTutorial;
    public GameObject tutorialCard;

    //Memorize start position and rotation
    private Vector3 startPosition;
    private Quaternion startRotation;

    /// <summary>
    /// Set by any drag event, here or in RotateAgainTutorial, and cleared on release, so a release
    /// with no drag in between counts as a tap.
    /// </summary>
    public bool dragging;
    public GameObject cardFront;
    public GameObject cardBack;
    public GameObject roleBox;
    public GameObject roleBoxBack;

    /// <summary>
    /// Inker whose story starts when the right-hand answer is confirmed.
    /// </summary>
    public Inker ink;



    //Sounds
    [EventRef]
    public string cardflipSound;

    [EventRef]
    public string cardflyawaySound;

    /// <summary>
    /// Tutorial ambience: created in Awake, started in Start, and stopped with fade-out and
    /// released when an answer is confirmed.
    /// </summary>
    FMOD.Studio.EventInstance m_tutorialAmbient;

    [EventRef]
    public string tutorialAmbient;

    private void Awake()
    {
        m_tutorialAmbient = RuntimeManager.CreateInstance(tutorialAmbient);
    }


    private void Start()
    {
        // The resting pose that every spring-back returns to.
        startPosition = transform.localPosition;
        startRotation = transform.rotation;
        // A direction of 0 would stall MoveCardSlightly on a tap, so it falls back to the right.
        if (lastDirection == 0)
            lastDirection = 1;

        m_tutorialAmbient.start();
    }

    /// <summary>
    /// Moves the card position and rotation relative to the input of the player.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {

        // Marked before the input check, so a drag made while input is off still does not count as
        // a tap on release.
        dragging = true;
        if (!inputEnabled) return;

        
            float x = Mathf.Clamp(transform.localPosition.x + ((eventData.delta.x) * Time.deltaTime * dragSpeed), -maxHorizontalDistance, maxHorizontalDistance);
            // Vertical motion is damped by a factor of 8 and limited to maxVerticalDistance around
            // the start height.
            float y = Mathf.Clamp(transform.localPosition.y + ((eventData.delta.y) * Time.deltaTime * dragSpeed) / 8f, startPosition.y - maxVerticalDistance, startPosition.y + maxVerticalDistance);
        
            
            float currentOffset = transform.localEulerAngles.z;
            // Euler z comes back in the range 0..360. Mapping values above 180 to negatives (350
            // becomes -10) lets the clamp work evenly around upright.
            currentOffset = currentOffset > 180 ? currentOffset - 360 : currentOffset;
            
            // Dragging right lowers the angle, tilting the card clockwise as it moves.
            float r = Mathf.Clamp(currentOffset - (eventData.delta.x) * Time.deltaTime * rotationSpeed, -maxRotation, maxRotation);


            
                transform.localPosition = new Vector3(x, y);
                transform.localEulerAngles = new Vector3(0, 0, r);

            //Answer niceties
            if (Mathf.Abs(transform.localPosition.x) > deadZone)
            {
                canConfirm = true;
                int dir = -1;
                if (transform.localPosition.x > 0f) dir = 1;
                lastDirection = dir;
                MoveAnswerBox(ShowAnswers(dir));
            }
            else
            {
                canConfirm = false;
                // Hiding uses lastDirection, so the label hidden is the one last shown.
                MoveAnswerBox(HideAnswers(lastDirection));
            }
        
    }

    
    public void OnPointerDown(PointerEventData eventData)
    {
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        // A press with no drag flips the card. TurnCardOnTap disables input before its first
        // yield, so for taps the inputEnabled block below is skipped.
        if (!dragging && inputEnabled && canTurn)
        {
            RuntimeManager.PlayOneShot(cardflipSound, transform.position);

            StartCoroutine(TurnCardOnTap());
            StartCoroutine(MoveCardSlightly(lastDirection));
            StartCoroutine(ScaleCard(lastDirection));
        }
        
        if(inputEnabled)
        {
            // Only the front face can be confirmed. Releasing past the dead zone while the back
            // shows just springs the card back.
            if(canConfirm && cardFront.activeInHierarchy)
            {
                RuntimeManager.PlayOneShot(cardflyawaySound, transform.position);
                m_tutorialAmbient.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                m_tutorialAmbient.release();
                StartCoroutine(ConfirmAnswer(lastDirection));
            }
            else
            {
                // The rotation coroutine disables input and the position coroutine re-enables it
                // on arrival, so input stays off for the whole return.
                StartCoroutine(BackToStartRotation());
                StartCoroutine(BackToStartPosition());
            }
        }

        dragging = false;

    }





    public void DisableInput()
    {
        inputEnabled = false;
    }
    public void EnableInput()
    {
        inputEnabled = true;
    }

    /// <summary>
    /// Shows appropriate confirmation for player answer.
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    public IEnumerator ShowAnswers(int direction)
    {
        // Shows the label for the given side, then moves the answer box toward answerPosition at
        // answerSpeed units per second, one step each fixed update.
        if (direction == 1)
            rightAnswer.SetActive(true);
        else
            leftAnswer.SetActive(true);
        Vector3 rectPos = answerBox.GetComponent<RectTransform>().anchoredPosition3D;

        do
        {
            answerBox.GetComponent<RectTransform>().anchoredPosition3D = rectPos;
            rectPos = Vector3.MoveTowards(rectPos, answerPosition, answerSpeed * Time.deltaTime);

            yield return new WaitForFixedUpdate();

        } while (answerBox.GetComponent<RectTransform>().anchoredPosition3D != answerPosition);

        yield return null;
    }

    /// <summary>
    /// Resets the card position.
    /// </summary>
    /// <returns></returns>
    public IEnumerator BackToStartPosition()
    {
        // Returns at four times dragSpeed, 280 units per second at the default, and re-enables
        // input only once the card is home.
        do
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, startPosition, dragSpeed*4 * Time.deltaTime);
            
            yield return new WaitForFixedUpdate();

        } while (transform.localPosition != startPosition);
        EnableInput();
        yield return null;

    }

    /// <summary>
    /// Resets the card rotation.
    /// </summary>
    /// <returns></returns>
    public IEnumerator BackToStartRotation()
    {
        // Input stays off until BackToStartPosition, which OnPointerUp starts alongside this,
        // reaches the start.
        DisableInput();

        Quaternion startR;

        // Keeps the visible face: yaw 0 while the front shows, 180 while the back shows.
        if (cardFront.activeInHierarchy)
        {
            startR = Quaternion.Euler(startRotation.eulerAngles.x, 0, startRotation.eulerAngles.z);
        }
        else
        {

            startR = Quaternion.Euler(startRotation.eulerAngles.x, 180, startRotation.eulerAngles.z);
        }

        
        do
        {
            // Closes a tenth of the remaining angle each step. Unity's approximate quaternion
            // equality ends the loop, and the rotation is then set exactly.
            transform.rotation = Quaternion.Lerp(transform.rotation, startR, 0.1f);
            
            yield return new WaitForFixedUpdate();

        } while (transform.rotation != startR);


        transform.rotation = startR;
        yield return null;
    }

    /// <summary>
    /// Hides the appropriate confirmation based on the last direction of the card.
    /// </summary>
    /// <param name="lastDir"></param>
    /// <returns></returns>
    public IEnumerator HideAnswers(int lastDir)
    {
        // Mirrors ShowAnswers: it hides the label for lastDir and slides the box back to
        // answerStartPosition.
        if (lastDir == 1)
            rightAnswer.SetActive(false);
        else
            leftAnswer.SetActive(false);
        Vector3 rectPos = answerBox.GetComponent<RectTransform>().anchoredPosition3D;
        
        do
        {
            answerBox.GetComponent<RectTransform>().anchoredPosition3D = rectPos;
            rectPos = Vector3.MoveTowards(rectPos, answerStartPosition, answerSpeed * Time.deltaTime);

            yield return new WaitForFixedUpdate();

        } while (answerBox.GetComponent<RectTransform>().anchoredPosition3D != answerStartPosition);
        
        yield return null;
    }

    /// <summary>
    /// Starts a move of the answer box after stopping the last one, so only one moves it at a time.
    /// </summary>
    private void MoveAnswerBox(IEnumerator move)
    {
        // OnDrag calls this on every drag event, so without the stop a show and a hide could both
        // write the box position each step.
        if (answerMove != null) StopCoroutine(answerMove);
        answerMove = StartCoroutine(move);
    }

    /// <summary>
    /// Spawns the card (from dragging or after moving to another scene) rotated.
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    private IEnumerator SpawnRotation(int direction)
    {
        // Input and turning stay blocked for the whole spin toward a full turn about y in the
        // given direction.
        DisableInput();
        canTurn = false;

        bool frontActive = false;

        float speed = 300f;

        Quaternion finalQuaternion;
        if(direction == 1) { finalQuaternion = Quaternion.Euler(0, 360, 0); }
        else { finalQuaternion = Quaternion.Euler(0, -360, 0); }

        do
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, finalQuaternion, Time.deltaTime * speed);

            // The faces swap once: for -1 when the yaw reads 270 or more, for +1 when it reads 90
            // or less. The spin then slows from 300 to 200 degrees per second.
            if ((direction == -1 && Mathf.Abs(transform.rotation.eulerAngles.y) >= 270f) || (direction == 1 && Mathf.Abs(transform.rotation.eulerAngles.y) <= 90f))
            {
                if (!frontActive)
                {
                    cardFront.SetActive(true);
                    roleBox.SetActive(true);
                    backText.SetActive(false);
                    cardBack.SetActive(false);
                    roleBoxBack.SetActive(false);
                    frontActive = true;
                    speed = 200f;
                }
                
            }
            yield return new WaitForFixedUpdate();

        } while (transform.rotation != finalQuaternion);
        // The end pose is forced to identity so the next drag starts from an upright card.
        transform.rotation = Quaternion.identity;
        EnableInput();
        canTurn = true;
        yield return null;
    }

    /// <summary>
    /// Confirms the current answer and proceeds to change scene, if neccesary/possible.
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    private IEnumerator ConfirmAnswer( int dir)
    {
        DisableInput();
        // At the defaults, a right confirmation heads for (2000, -850) at 4000 units per second.
        Vector3 targetPosition = new Vector3 (dir * xOff, -850, 0f);


        do
        { 
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, confirmSpeed * Time.deltaTime);

            // Spins at rotationSpeed × 52.5 degrees per second, 131.25 at the default, with the
            // angle kept inside 0..360.
            float r = Mathf.Clamp(transform.localEulerAngles.z - (dir) * Time.deltaTime * rotationSpeed * 52.5f, 0, 360);
            transform.localEulerAngles = new Vector3(0f, 0f, r);
            
            yield return new WaitForFixedUpdate();

        } while (transform.localPosition != targetPosition);

        // Hands over to the main story. The tutorial card deactivates itself last, which also ends
        // its running coroutines.
        if(dir==1) {

            storyBoxTutorial.SetActive(false);
            storyBox.SetActive(true);
            ink.StartGame();
            
            card.SetActive(true);
            gameObject.SetActive(false);
            
        }
        // A left confirmation quits the application.
        if(dir == -1)
        {

            Application.Quit();
        }
        
        
        yield return null;
    }


    /// <summary>
    /// For when we go into character view, we need to drag the card.
    /// </summary>
    void ResetCard()
    {
        // Restores the back face at the start pose. It then plays the nudge, the size pulse and
        // the spawn spin toward the front in lastDirection.
        if (lastDirection == 0)
            lastDirection = 1;
        StartCoroutine(HideAnswers(lastDirection));
        cardBack.SetActive(true);
        roleBoxBack.SetActive(true);
        backText.SetActive(true);
        cardFront.SetActive(false);
        transform.localPosition = startPosition;
        transform.rotation = startRotation;
        canConfirm = false;
        StartCoroutine(MoveCardSlightly(lastDirection));
        StartCoroutine(ScaleCard(lastDirection));
        StartCoroutine(SpawnRotation(lastDirection));

    }


    /// <summary>
    /// Turns the card on tap, or when gameview activates.
    /// </summary>
    /// <returns></returns>
    public IEnumerator TurnCardOnTap()
    {
        // Flips toward yaw 180 if the front shows, otherwise toward identity. It turns at 300
        // degrees per second until the faces swap and at 200 after, with input and turning blocked
        // until it ends.
        DisableInput();
        canTurn = false;
        if (cardFront.activeInHierarchy)
        {
            DisableInput();
            bool frontActive = true;
            float speed = 300f;
            Quaternion finalQuaternion = Quaternion.Euler(0, 180, 0);
            
            do
            {
                
                transform.rotation = Quaternion.RotateTowards(transform.rotation, finalQuaternion, Time.deltaTime * speed);
                // Front-to-back swaps the faces once, when the yaw passes 270.
                if (Mathf.Abs(transform.rotation.eulerAngles.y) <= 270f && frontActive)
                {
                    cardFront.SetActive(false);
                    roleBox.SetActive(false);
                    cardBack.SetActive(true);
                    roleBoxBack.SetActive(true);
                    backText.SetActive(true);
                    frontActive = false;
                    speed = 200f;
                }
                yield return new WaitForFixedUpdate();

            } while (transform.rotation != finalQuaternion);
            // ghostClicker is shown after turning to the back and hidden again once the front
            // returns.
            ghostClicker.SetActive(true);
        }
        else
        {
            bool frontActive = false;

            float speed = 300f;

            Quaternion finalQuaternion = Quaternion.identity;

            do
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, finalQuaternion, Time.deltaTime * speed);

                // The back-to-front swap happens once, when the yaw reads 270 or more.
                if (Mathf.Abs(transform.rotation.eulerAngles.y) >= 270f && !frontActive)
                {
                    cardFront.SetActive(true);
                    roleBox.SetActive(true);
                    cardBack.SetActive(false);
                    roleBoxBack.SetActive(false);
                    backText.SetActive(false);
                    frontActive = true;
                    speed = 200f;
                }
                yield return new WaitForFixedUpdate();

            } while (transform.rotation != finalQuaternion);
            transform.rotation = Quaternion.identity;
            ghostClicker.SetActive(false);
        }
        EnableInput();
        canTurn = true;
        yield return null;
    }


    /// <summary>
    /// Card turn animation.
    /// </summary>
    public void Turn()
    {
        // Called by RotateAgainTutorial on a tap. It plays the same nudge, size pulse and flip as
        // a tap on the card itself.
        StartCoroutine(MoveCardSlightly(lastDirection));
        StartCoroutine(ScaleCard(lastDirection));
        StartCoroutine(TurnCardOnTap());

    }



    /// <summary>
    /// Pulses the card's RectTransform. It grows both sides at 400 per second until the width
    /// reaches 700, then shrinks them at 300 per second to 580. From 580 wide this takes about 0.3
    /// s up and 0.4 s down.
    /// </summary>
    private IEnumerator ScaleCard(int direction)
    {
        float speed = 400f;
        RectTransform cardTransform = gameObject.GetComponent<RectTransform>();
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
        // The last shrink step can overshoot, so the size is snapped to 580 × 780.
        cardTransform.sizeDelta = new Vector2(580, 780);
        yield return null;
    }

    /// <summary>
    /// Pushes the card sideways at 1800 per second until it is 180 units off centre, about 0.1 s.
    /// It then drifts back at 300 per second, about 0.6 s, until x crosses zero.
    /// </summary>
    private IEnumerator MoveCardSlightly(int direction)
    {
        float speed = 1800f;

        do
        {

            transform.localPosition += new Vector3(Time.deltaTime * speed * direction, 0f, 0f);
            yield return new WaitForFixedUpdate();
        } while (Mathf.Abs(transform.localPosition.x) < 180);

        speed = 300;
        do
        {
            transform.localPosition -= new Vector3(Time.deltaTime * speed * direction, 0f, 0f);
            yield return new WaitForFixedUpdate();

        } while ((direction == 1 && transform.localPosition.x > 0) || (direction == -1 && transform.localPosition.x < 0));
        // Crossing zero can overshoot by one step, so x is set to exactly 0.
        transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
        yield return null;
    }
}
