/*
 * Builds the head-to-head intro screen for a direct asynchronous match. On start it reads the
 * current game and the race manager, then fills one panel per player with name, tournament stats,
 * overvolt bolt fill and profile photo. It also places a non-driving copy of each player's car
 * under this object, then runs staggered tweens that bring in the panels, grow the cars and fade
 * in the bolts. Panels and car anchors are found by the names "player1"/"player2" and
 * "car1"/"car2", so RefreshUsers must run before AnimatePanels, which finds the cars by the
 * "carModel" names RefreshUsers gives them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AsyncGameUsers : FinderBaseClass {
    private MDirectGame currentGame;
    private AsyncDirectMPRaceManager Manager;

    private List<UITweener> tweeners = new List<UITweener>();

    void Start()
    {
        currentGame = AsyncDirectMPRaceManager.CurrentGame;
        Manager = AsyncMPRaceManager.GetInstance() as AsyncDirectMPRaceManager;

        // If either is missing, nothing is filled or animated and the screen stays as authored.
        if (currentGame == null || Manager == null)
        {
            return;
        }

        RefreshUsers();
        AnimatePanels();
    }

    private void RefreshUsers()
    {
        // One-based index matching the "player1"/"player2" object names; the list order (current
        // user, then opponent) decides which side each user is shown on.
        int i = 1;
        List<MUser> users = new List<MUser>()
        {
            Manager.CurrentUser,
            Manager.Opponent
        };

        foreach (MUser u in users)
        {
            
            UITexture utex = getTexture("player" + i + "/UserPhoto/Texture");
            RacePlayer entity = Manager.GetRacePlayerByUserId(u.ID);
            // The image arrives asynchronously; the closure captures this iteration's utex, so a
            // late callback still updates the right photo, and a null image keeps the existing
            // texture.
            u.AsyncGetUserProfileImage(img =>
            {
                if (img != null)
                {
                    utex.mainTexture = img;
                }
            });

            getLabel("player" + i + "/Name").text = u.username;
            getLabel("player" + i + "/Games").text = u.TournamentsPlayed.ToString();
            getLabel("player" + i + "/WonGames").text = u.TournamentsWon.ToString();
            // Bolt fill is the share of the three overvolt skills the player owns, e.g. two owned
            // gives 2/3.
            getSprite("player" + i + "/Bolt/_fg").fillAmount = entity.Overvolt.FillingOfOvervolt();
            D.L("FIll Amount player " + i + ": " + getSprite("player" + i + "/Bolt/_fg").fillAmount + "," + entity.Overvolt.FillingOfOvervolt());

            // The clone is only for display: its Car script is disabled so it does not drive, and
            // its race-only assets are hidden.
            GameObject carModel = (GameObject) GameObject.Instantiate(entity.GetCarGO());
            if (carModel.GetComponent<Car>() != null)
            {
                carModel.GetComponent<Car>().enabled = false;
                RaceSpecificAssets rsa = carModel.GetComponent<RaceSpecificAssets>();
                rsa.DisableAll();
                // Texture priority: a texture already in memory, then one downloaded from the URL
                // (applied when the coroutine finishes, ignored if null), otherwise the prefab
                // default.
                if(entity.CustomTexture != null) {
                    rsa.MainTexture = entity.CustomTexture;
                } else if(entity.TextureUrl != string.Empty) {
                    D.L("Trovata texture per entity online: " + entity.TextureUrl);
                    StartCoroutine(Utils.fetchImageFromUrl(entity.TextureUrl, (textureFromUrl) => {
                        if(textureFromUrl != null)
                            rsa.MainTexture = textureFromUrl;
                    }));
                } else 
                {
                    rsa.setDefaultTexture();
                }                
            }

            carModel.transform.parent = this.gameObject.transform;
            carModel.transform.localScale = getGO("car" + i).transform.localScale;
            carModel.transform.localPosition = getGO("car" + i).transform.localPosition;

            // Copies the anchor's rotation but zeroes the yaw; AnimatePanels later tweens to the
            // anchor's full rotation, so the car visibly turns into place.
            Vector3 eul = getGO("car" + i).transform.localRotation.eulerAngles;
            eul.y = 0;
            carModel.transform.localRotation = Quaternion.Euler(eul);
            carModel.name = "carModel" + i;
            foreach (Renderer r in carModel.GetComponentsInChildren<Renderer>())
            {
                // Moves every renderer to layer 10 so the UI camera's culling mask shows the car.
                r.gameObject.layer = 10; //UIculling
            }
            foreach (ParticleEmitter p in carModel.GetComponentsInChildren<ParticleEmitter>())
            {
                p.enabled = false;
            }

            i++;
        }
    }

    void OnClick()
    {
        Debug.LogError("asd");
    }

    private void AnimatePanels()
    {
        // Every panel ends at the same local position; the stagger comes only from the tween
        // delays.
        Vector3 finalPos = new Vector3(0f, 62f, 0f);

        Vector3 carBiggerScale = new Vector3(30f, 30f, 30f);

        int index = 0;

        // Timeline per player: the panel slides in from 0.2 s over 0.7 s, its background scales
        // from 0.7 s, the car grows from zero at 1.5 s while rotating to its anchor, and the bolt
        // fades in only after that rotation ends.
        for (int i = 0; i < 2; i++)
        {
            index = i + 1;
            UISprite bolt = getSprite("player" + index + "/Bolt");
            bolt.alpha = 0f;
            TweenPosition tp = TweenPosition.Begin(getGO("player" + index), 0.7f, finalPos);
            tp.animationCurve = TweenAnimations.rebound;
            tp.delay = 0.2f;
            tweeners.Add(tp);
            TweenScale ts = TweenScale.Begin(getGO("player" + index + "/bg"), 0.5f, Vector3.one);
            ts.delay = 0.7f;
            ts.animationCurve = TweenAnimations.rebound;
            tweeners.Add(ts);

            // Starts at zero scale so the car stays hidden until its delayed tween begins.
            getGO("carModel" + index).transform.localScale = Vector3.zero;

            TweenScale bigger = TweenScale.Begin(getGO("carModel" + index), 0.5f, carBiggerScale);
            bigger.animationCurve = TweenAnimations.rebound;
            bigger.delay = 1.5f;
            tweeners.Add(bigger);

            TweenRotation tr = TweenRotation.Begin(getGO("carModel" + index), 0.5f, getGO("car" + index).transform.rotation);
            tr.animationCurve = TweenAnimations.rebound;
            tr.delay = 1.5f;
            tweeners.Add(tr);

            tr.AddOnFinished(() => {
                TweenAlpha.Begin(bolt.gameObject, 1f, 1f);
            });
        }

        GameObject vs = getGO("VS");
        vs.transform.localScale = Vector3.zero;
        TweenScale vst = TweenScale.Begin(vs, 0.5f, Vector3.one);
        vst.animationCurve = TweenAnimations.rebound;
        vst.delay = 0.3f;
        tweeners.Add(vst);
    }

}
