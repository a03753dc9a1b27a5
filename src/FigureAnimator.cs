/*
 * Runs the card win celebration: when the game's win animation begins, it copies up to 52 cards
 * from the non-empty decks into CardSprite objects and moves them through PathAnimationCount
 * randomly chosen path controllers, one leg at a time. Update dispatches on State: in Play,
 * PlayPathAnimation tweens every sprite and, after 2.5 seconds, calls PlayNext, which captures the
 * current poses and swaps in the next controller. After the last leg, PlayNext gives each card
 * random forces and switches to Fall. Fall turns into Fade after 4 seconds, and when fadeAlpha
 * reaches zero the sprites are destroyed and State becomes Stop, which IsDone reports.
 */
using FigurePath;
using UnityEngine;
using CardGameSystem;
using System.Collections.Generic;
using TMPro;

public class FigureAnimator : MonoBehaviour, IWinAnimator
{
    /// <summary>
    /// None is idle, Play is the path legs, Fall is the physics throw, Fade keeps the throw running
    /// while fadeAlpha counts down, and Stop means finished.
    /// </summary>
    public enum AnimatorState
    {
        None,
        Play,
        Fall,
        Fade,
        Stop
    }

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it refers to the most recently awakened
    /// animator.
    /// </summary>
    public static FigureAnimator Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Set only when a win animation begins; nothing here resets it.
    /// </summary>
    public static IWinAnimator Current
    {
        get;
        private set;
    }

    /// <summary>
    /// Builds the 256x256 noise texture once, so every card sprite created later shares the same
    /// texture.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        CardGameSetup.OnGameWinAnimationBegan += GameManager_OnGameWinAnimationBegan;
        CardGameSetup.OnGameWinAnimationEnded += GameManager_OnGameWinAnimationEnded;
        texture = GenerateTexture(256, 256, PerlinSize);
    }

    private void OnDestroy()
    {
        Instance = null;
        CardGameSetup.OnGameWinAnimationBegan -= GameManager_OnGameWinAnimationBegan;
        CardGameSetup.OnGameWinAnimationEnded -= GameManager_OnGameWinAnimationEnded;
    }

    /// <summary>
    /// Drops the pose buffers so the next GetCardPositions reallocates them. Card sprites are not
    /// destroyed here.
    /// </summary>
    private void GameManager_OnGameWinAnimationEnded()
    {
        State = AnimatorState.None;
        positions = null;
        rotations = null;
    }

    private void GameManager_OnGameWinAnimationBegan()
    {
        Current = this;
        Play();
    }

    /// <summary>
    /// Rejection sampling: it draws again until the value is not in usedValues. The integer
    /// Random.Range excludes max, so the range [min, max) must contain at least one unused value or
    /// the loop keeps drawing.
    /// </summary>
    public int UniqueRandomInt(List<int> usedValues, int min, int max)
    {
        int val = UnityEngine.Random.Range(min, max);
        while (usedValues.Contains(val))
        {
            val = UnityEngine.Random.Range(min, max);
        }
        return val;
    }

    /// <summary>
    /// Picks PathAnimationCount distinct controller indices from startAnim up to controllers.Length
    /// - 1. For example, with 5 controllers, startAnim 1 and a count of 3, it picks three different
    /// values from {1, 2, 3, 4}.
    /// </summary>
    void CreateRandomList()
    {
        randomList.Clear();

        for (int i = 0; i < PathAnimationCount; i++)
        {
            randomList.Add(UniqueRandomInt(randomList, startAnim, controllers.Length));
        }
    }

    public FigureController2D[] controllers;
    public AnimationCurve Curve;
    public int PathAnimationCount = 3;

    public Vector3 gravity = new Vector3(0, -90, 0);

    public int startAnim;
    public int Sound = 8;
    public CardSprite cardSpritePrefab;
    public WinSound winSoundPrefab;

    List<CardSprite> cards = new List<CardSprite>();

    public ParticleSystem winAnimationEffect;

    /// <summary>
    /// curr is the instantiated path controller whose GetPosition(i) and GetRotation(i) give card
    /// i's target pose for the current leg.
    /// </summary>
    private FigureController2D curr, next;
    /// <summary>
    /// Start poses captured at the beginning of each leg; PlayPathAnimation interpolates from these
    /// toward the controller's poses.
    /// </summary>
    Vector2[] positions;
    float[] rotations;
    /// <summary>
    /// Per-card linear and angular speeds for the Fall and Fade phases, filled by SetupForces.
    /// </summary>
    Vector3[] velocities;
    float[] torques;

    private AnimatorState State;
    /// <summary>
    /// Seconds elapsed in the current leg or fall phase; reset to 0 at each phase change.
    /// </summary>
    private float Progress;
    private float PerlinSize = 10;

    int controller;
    int pathAnimationCount;

    /// <summary>
    /// True only during the first leg. Only in that leg are shadows computed from distance
    /// travelled and the real cards removed from their decks.
    /// </summary>
    bool pathAnimationStart = true;
    List<int> randomList = new List<int>();
    /// <summary>
    /// Repeated calls during Play are ignored. Sprites must exist before GetCardPositions so the
    /// pose buffers match cards.Count. The first controller index is consumed here, which leaves
    /// pathAnimationCount at 1.
    /// </summary>
    public void Play()
    {
        if (State == AnimatorState.Play)
            return;

        pathAnimationCount = 0;
        CreateRandomList();

        Progress = 0.0f;
        fadeAlpha = 1.0f;

        CreateCardSprites();

        pathAnimationStart = true;

        SetupSelectScale();

        GetCardPositions();

        State = AnimatorState.Play;

        controller = randomList[pathAnimationCount++];
        curr = Instantiate(controllers[controller]);

        WinSound sound = Instantiate(winSoundPrefab);
        sound.PlaySound(0.9f, 0.5f);
    }

    /// <summary>
    /// Makes one hidden, shadowless sprite per card, matching the card's pose, scale and sorting
    /// order. Each deck's list is taken in reverse. The sprite keeps a link to its card so
    /// PlayPathAnimation can delete the real card once the sprite takes over.
    /// </summary>
    public void CreateCardSprites()
    {
        int cardCount = 0;

        Deck[] decks = DeckManager.GetDecks();

        cards.Clear();

        foreach (Deck deck in decks)
        {
            if (deck.Count > 0)
            {
                List<Card> lstCards = new List<Card>(deck.CardList);
                lstCards.Reverse();

                foreach (Card card in lstCards)
                {
                    CardSprite cs = Instantiate(cardSpritePrefab);
                    cs.transform.SetPositionAndRotation(card.transform.position, card.transform.rotation);
                    cs.Sprite = card.FrontSprite;
                    cs.smokeTexture = texture;
                    cs.speed = PlasmaSpeed;
                    cs.Card = card;
                    cs.transform.localScale = card.transform.localScale;
                    cs.SortingOrder = card.SortingOrder;
                    cs.DrawShadow = false;
                    cs.ShadowAlpha = 0;
                    cs.Draw = false;
                    cards.Add(cs);
                    cardCount++;
                    // The break comes after adding, so at most 52 sprites are created; the check
                    // after the inner loop also ends the outer deck loop.
                    if (cardCount > 51)
                        break;
                }

            }
            if (cardCount > 51)
                break;
        }
    }

    /// <summary>
    /// Each leg's sound raises both PlaySound arguments by 0.05 per leg already played. For
    /// example, a pathAnimationCount of 2 gives 1.0 and 0.6.
    /// </summary>
    private void PlayNext()
    {
        pathAnimationStart = false;

        WinSound sound = Instantiate(winSoundPrefab);
        sound.PlaySound(0.9f + (pathAnimationCount * 0.05f), 0.5f + (pathAnimationCount * 0.05f));

        // While legs remain, the sprites' current poses become the next leg's start poses, so each
        // leg continues from where the last one ended.
        if (pathAnimationCount < PathAnimationCount)
        {
            Progress = 0;

            GetCardPositions();

            controller = randomList[pathAnimationCount++];
            Destroy(curr.gameObject);
            curr = Instantiate(controllers[controller]);
        }
        else
        {
            // All legs are done: the controller is destroyed, the throw forces are set and the
            // plasma effect is turned on.
            Progress = 0;

            Destroy(curr.gameObject);

            SetupForces();
            EnablePlasma();
            State = AnimatorState.Fall;
        }
    }

    void EnablePlasma()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].PlasmaEnabled = true;
        }
    }

    void SetupSelectScale()
    {
    }

    /// <summary>
    /// Reallocates only when the card count has changed, so later legs reuse the same arrays.
    /// </summary>
    void GetCardPositions()
    {
        if (positions == null || positions.Length != cards.Count)
        {
            positions = new Vector2[cards.Count];
        }
        if (rotations == null || rotations.Length != cards.Count)
        {
            rotations = new float[cards.Count];
        }
        for (int i = 0; i < cards.Count; i++)
        {
            positions[i] = cards[i].Position;
            rotations[i] = cards[i].Angle;
        }
    }

    /// <summary>
    /// Destroys the sprites at once and marks the animation finished, unless it was never started.
    /// </summary>
    public void Stop()
    {
        if (State != AnimatorState.None)
        {
            State = AnimatorState.Stop;

            DeleteCards();
        }
    }
    // Update is called once per frame
    void Update()
    {
        // None and Stop need no per-frame work.
        switch(State)
        {
            case AnimatorState.Play:
                PlayPathAnimation();
                break;
            case AnimatorState.Fall:
            case AnimatorState.Fade:
                PlayFallAnimation();
                break;
        }
    }

    /// <summary>
    /// Each card i starts 0.025 s after the previous one. Card 51 starts at 1.275 s and reaches
    /// progress 1 at 2.275 s, so all cards arrive before the 2.5 s switch. Curve maps the clamped
    /// progress to the blend factor, which also adds one full 360-degree spin per leg.
    /// </summary>
    void PlayPathAnimation()
    {
        Progress += Time.deltaTime;

        for (int i = 0; i < cards.Count; i++)
        {
            CardSprite cs = cards[i];
            
            float progress;
            
            progress = Mathf.Clamp( Progress - i * 0.025f, 0, 1);
           
            float time = Curve.Evaluate(progress);

            float t = Mathf.Lerp(0, 360, time);

            CardSprite cardSprite = cards[i];

            // Earlier cards draw on top: card 0 gets 500 and card 51 gets 398.
            cardSprite.SortingOrder = 500 - i * 2;


            if (pathAnimationStart)
            {
                CardSprite cardSprite2 = cards[i];

                Vector2 pos2 = cardSprite.Position;
                // Distance from the leg's start pose: the shadow appears past 10 units and reaches
                // full alpha at 50.
                float distance = (positions[i] - pos2).magnitude;

                cardSprite2.DrawShadow = distance > 10;
                cardSprite2.ShadowAlpha = Mathf.Clamp(distance / 50.0f, 0, 1);

                // Once this card's delay has passed, the real card is removed from its deck and
                // the sprite is shown. Clearing Card makes this happen only once.
                if (cardSprite.Card != null)
                {
                    if (progress > 0.0f)
                    {
                        DeckManager.DeleteCard(cardSprite.Card);
                        cardSprite.Draw = true;
                        cardSprite.Card = null;
                    }
                }
            }


            // Rotation blends from the captured angle to the controller's angle, and the spin t is
            // added on top.
            float r1 = Mathf.Lerp(rotations[i], curr.GetRotation(i), time);

            cardSprite.SetPositionAndRotation(Vector3.Lerp(positions[i], curr.GetPosition(i), time), r1 + t);
        }

        for (int i = 0; i < cards.Count; i++)
        {
            CardSprite cs = cards[i];
            cs.UpdateShadowState();
        }
        
        if (Progress > 2.5f)
        {
            PlayNext();
        }
    }
    /// <summary>
    /// Random launch: horizontal speed between -150 and 150, upward speed between 150 and 240, and
    /// spin between -300 and 300 per second.
    /// </summary>
    void SetupForces()
    {

        velocities = new Vector3[cards.Count];
        torques = new float[cards.Count];

        for (int i = 0; i < cards.Count; i++)
        {
            velocities[i] = new Vector3(UnityEngine.Random.Range(-150f, 150f), UnityEngine.Random.Range(150f, 240f), 0);
            torques[i] = Random.Range(-300f, 300f);
        }

    }
    float fadeAlpha;
    /// <summary>
    /// Simulates at twice real time with explicit Euler steps. Subtracting the position from the
    /// velocity acts as a spring toward the world origin, so cards swing around it. Spin decays by
    /// 1% of itself per simulated second.
    /// </summary>
    void PlayFallAnimation()
    {
        float time = Time.deltaTime * 2;

        if (State == AnimatorState.Fade)
        {
            // Drops by 1 per second, so the Fade phase lasts about one second.
            fadeAlpha = Mathf.Clamp(fadeAlpha - Time.deltaTime, 0, 1);
        }

        for (int i = 0; i < cards.Count; i++)
        {
            CardSprite cs = cards[i];
            cs.Position += velocities[i] * time;

            cs.Angle += torques[i] * time;

            velocities[i] += -(cs.Position) * time;
            torques[i] -= torques[i] * 0.01f * time;
        }

        for (int i = 0; i < cards.Count; i++)
        {

            CardSprite cs = cards[i];
            cs.UpdateShadowState();
        }

        Progress += Time.deltaTime;

        if (Progress > 4)
            State = AnimatorState.Fade;

        if (State == AnimatorState.Fade)
        {
            // An exact comparison is reliable because Clamp pins the value to 0.
            if (fadeAlpha == 0)
            {
                State = AnimatorState.Stop;

                DeleteCards();

                if (winAnimationEffect != null)
                    Instantiate(winAnimationEffect);
            }
        }
    }

    void DeleteCards()
    {
        foreach (CardSprite cs in cards)
        {
            Object.Destroy(cs.gameObject);
        }

        cards.Clear();

    }


    private Texture2D texture;
    private float PlasmaSpeed = 0.2f;
    /// <summary>
    /// Fills a grayscale Perlin texture. scale sets how many noise units span the texture; with 10,
    /// the width covers noise coordinates 0 to 10.
    /// </summary>
    public Texture2D GenerateTexture(int width, int height, float scale)
    {
        Texture2D txt = new Texture2D(width, height);

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color calculatedColor = CalculateColor(x, y, width, height, scale);
                txt.SetPixel(x, y, calculatedColor);
            }
        }

        txt.Apply();

        return txt;
    }

    /// <summary>
    /// The pixel is normalised and then scaled. For example, x = 128, width = 256 and scale = 10
    /// sample the noise at x coordinate 5.
    /// </summary>
    public Color CalculateColor(float x, float y, float width, float height, float scale)
    {
        float xCoord = x / width * scale;
        float yCoord = y / height * scale;

        float sample = Mathf.PerlinNoise(xCoord, yCoord);

        return new Color(sample, sample, sample);
    }

    public bool IsDone()
    {
        return State == AnimatorState.Stop;
    }
}
