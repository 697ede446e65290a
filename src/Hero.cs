/*
 * Drives the player's hero through aiming, shooting and walking to a new spot each turn. While one
 * tracked touch is held, Update sweeps a circle cast from the attack point to place an aim line
 * and target marker. On release it launches a volley of pooled cannonballs. Each returning ball
 * reports to SetNewPos: the first sets where the hero will walk, and once every ball is counted
 * cantMove clears so the walk can start. AddCannons grows the volley up to maxCannons and turns
 * any overflow into extra-damage balls and higher base damage. Stop and SpeedUp let the UI cut a
 * volley short or speed it up.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// Data for one hero. Sorting orders heroes by starsRequired, ascending.
/// </summary>
[Serializable]
public class Heroes : IComparable<Heroes>
{
    /// <summary>
    /// Position of this entry in the sorted heroes array, assigned in Hero.Awake after sorting.
    /// </summary>
    internal int heroIndex;
    public HeroPowers heroPowers;
    public Sprite newPosSprite;
    public AnimatorOverrideController animOverride;
    public Sprite sprite, lockSprite;
    internal Image heroScrollerImage;
    public ObscuredBool unlocked;
    public ObscuredInt starsRequired;
    public Sprite name, powerUpMenuSprite, powerUpInfoSprite, powerSprite1, powerSprite2, powerSprite3;

    /// <summary>
    /// Array.Sort in Hero.Awake calls this; other is read directly, so a null entry in the heroes
    /// array makes sorting throw.
    /// </summary>
    public int CompareTo(Heroes other)
    {
        return starsRequired.CompareTo(other.starsRequired);
    }
}

/// <summary>
/// One scene instance, reachable by other scripts through the static manager field set in Awake.
/// </summary>
public class Hero : MonoBehaviour
{
    //Cannonboi stuff

    internal static Hero manager;
    public LineRenderer lineRenderer;
    private Vector3 vec;
    private Vector3 dir;
    RaycastHit2D hit;
    public float radius;
    public float cannonInterval;
    public PoolerScript cannonPooler;
    /// <summary>
    /// Counts SetNewPos calls during the current volley; LaunchCannons resets it to 0, and it is
    /// compared with cannonAmount to release cantMove.
    /// </summary>
    private int cannonsReturned = 0;
    /// <summary>
    /// Damage of normal balls; extra-damage balls deal baseDamage + 1, and both values also select
    /// trail colours in LaunchCannonsRoutine.
    /// </summary>
    internal int baseDamage;
    /// <summary>
    /// How many balls in each volley deal baseDamage + 1; AddCannons keeps it between 0 and
    /// maxCannons inclusive.
    /// </summary>
    internal int extraDamageCannonsNum = 0;

    //ObscuredInt is an anti-cheating variable, so GameGuardian cannot manipulate values of the variable  
    public ObscuredInt cannonAmount = 1;
    public ObscuredInt cannonsToBeAdded = 0;
    public ObscuredInt maxCannons = 5;
    /// <summary>
    /// Running total of every amount passed to AddCannons, shown on the damage bar; it is never
    /// capped by maxCannons.
    /// </summary>
    internal int totalCannons;
    /// <summary>
    /// Set by the first ball that returns in a volley, so later returns do not move the marker
    /// again.
    /// </summary>
    internal bool newPosSet = false;
    /// <summary>
    /// True from launch until every ball of the volley has returned or Stop runs;
    /// WaitTillShootingOver waits on it.
    /// </summary>
    internal bool cantMove = false;
    internal bool canShoot = false;
    internal bool gameStarted = false;

    //Movement variables
    public float walkSpeed = 1f;
    public Animator anim;
    Coroutine launchCannonRoutine;
    public Transform attackPoint;
    public Transform minHeightToShoot;
    public SpriteRenderer target;
    public SpriteRenderer newPosMarker;
    public float arrowShaderSpeed = 0.07f;

    //Hero variables
    public Heroes[] heroes;
    internal Heroes selectedHero;
    public GameObject lowerDamageGO;
    public TextMeshProUGUI higherDamageText;
    public TextMeshProUGUI higherDamageBallsText;
    public TextMeshProUGUI lowerDamageText;
    public TextMeshProUGUI lowerDamageBallsText;
    public TextMeshProUGUI damageBarNumBallsText;
    public TextMeshProUGUI damageBarCurDamageText;
    public Image damageBarSliderImage;
    public Color[] damageColors;

    //Input variables
    Vector2 mouseData;
    PointerEventData eventDataCurrentPosition;
    List<RaycastResult> results;
    /// <summary>
    /// -1 means no finger is being tracked; otherwise it holds the fingerId of the touch that
    /// started the aim.
    /// </summary>
    int fingerID = -1;

    private void Awake()
    {
        manager = this;
        // Sorting must happen before the index loop so each heroIndex matches the sorted order.
        Array.Sort(heroes);
        for (int i = 0; i < heroes.Length; i++)
        {
            heroes[i].heroIndex = i;
        }
        vec = new Vector3(0, 0, 0);
        // Only x and y of vec are overwritten later, so fixing z here keeps the target marker at
        // the hero's depth.
        vec.z = anim.transform.position.z;
        dir = new Vector3(0, 0, 0);
        // Built once and reused by every IsPointerOverUIObject call, together with the results
        // list.
        eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        results = new List<RaycastResult>();
        mouseData = new Vector2();
    }

    /// <summary>
    /// Finds the tracked finger among the current touches; if it has lifted, a default Touch is
    /// returned and Update relies on its fingerId and phase to choose the release branch.
    /// </summary>
    private Touch GetSameTouch()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).fingerId == fingerID)
            {
                return Input.GetTouch(i);
            }
        }
        return new Touch();
    }

    void Update()
    {
        // A turn accepts input only while both flags are set; LaunchCannons clears canShoot, so
        // each turn fires one volley.
        if (!canShoot || !gameStarted)
        {
            return;
        }

        //Calculate cannons' direction
        //if there is a touch
        if (Input.touchCount > 0)
        {
            // The first touch to arrive is adopted; other fingers are ignored until it ends.
            if (fingerID == -1)
            {
                fingerID = Input.GetTouch(0).fingerId;
            }
            Touch curTouch = GetSameTouch();
            //if the touch has not ended, then recalculate the direction
            if (curTouch.fingerId == fingerID && curTouch.phase != TouchPhase.Ended)
            {
                dir = Camera.main.ScreenToWorldPoint(curTouch.position);
                //horizontal bounds
                if (dir.y > minHeightToShoot.position.y)
                {
                    // Once the aim line is showing, aiming continues even over UI, but a new aim
                    // cannot start on a UI element.
                    if (lineRenderer.enabled || !IsPointerOverUIObject())
                    {
                        lineRenderer.SetPosition(0, attackPoint.position);
                        // Turns the finger's world point into a flat vector from the attack point,
                        // which the cast and launch use.
                        dir -= attackPoint.position;
                        dir.z = 0;
                        // Sweeps a circle of the given radius along dir with no distance limit and
                        // returns the first collider it touches.
                        hit = Physics2D.CircleCast(attackPoint.position, radius, dir);
                        if (hit.collider != null)
                        {
                            // Only wall, monster or deathwall hits move the line; the line first
                            // becomes visible here, so a release can only fire after such a hit.
                            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("monsters")
                                || hit.collider.gameObject.tag == "deathwall")
                            {
                                if (!lineRenderer.enabled)
                                {
                                    lineRenderer.enabled = true;
                                    target.enabled = true;
                                }
                                // The target goes to the circle's centre at contact, and the line
                                // end is pulled back by radius along the aim. For example,
                                // centroid (2, 5), aim (0, 1) and radius 0.2 end the line at (2,
                                // 4.8).
                                vec.x = hit.centroid.x;
                                vec.y = hit.centroid.y;
                                target.transform.position = vec;
                                vec -= dir.normalized * radius;
                                lineRenderer.SetPosition(1, vec);
                                dir.Normalize();
                                // Atan2 gives the angle from +x; subtracting 90 turns the sprite's
                                // up axis onto dir. An aim of (0, 1) gives 90 - 90 = 0 degrees.
                                Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90);
                                target.transform.rotation = rotation;
                            }
                        }
                        // Scrolls the line shader's _MyOffset down by arrowShaderSpeed each frame
                        // and resets it to 1 once it reaches 0 or less. At 0.07 it drops from 1 to
                        // -0.05 after 15 frames, then wraps.
                        if (lineRenderer.material.GetFloat("_MyOffset") > 0f)
                        {
                            Material mat = lineRenderer.material;
                            mat.SetFloat("_MyOffset", mat.GetFloat("_MyOffset") - arrowShaderSpeed);
                        }
                        else
                        {
                            lineRenderer.material.SetFloat("_MyOffset", 1);
                        }
                    }
                }
                else if (lineRenderer.enabled)
                {
                    lineRenderer.enabled = false;
                    target.enabled = false;
                }
            }
            else    //if the touch has ended, then shoot
            {
                // The release ends tracking so the next touch can start a new aim.
                fingerID = -1;
                if (dir.y > minHeightToShoot.position.y)
                {
                    // Fires only if the aim line is still visible, using the dir left by the last
                    // aiming frame.
                    if (lineRenderer.enabled)
                    {
                        lineRenderer.enabled = false;
                        target.enabled = false;
                        LaunchCannons(dir);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing if this hero is already selected. Otherwise it switches the active powers
    /// object from the previous hero to the new one. An out-of-range heroIndex throws.
    /// </summary>
    internal void SetHeroData(int heroIndex)
    {
        if (selectedHero == null || selectedHero != heroes[heroIndex])
        {
            if (selectedHero != null)
            {
                selectedHero.heroPowers.gameObject.SetActive(false);
            }
            selectedHero = heroes[heroIndex];
            //Activate hero powers to be able to access objects, but 
            //make sure they are deactivated on scene start after initialization
            selectedHero.heroPowers.gameObject.SetActive(true);
            newPosMarker.sprite = selectedHero.newPosSprite;
            //Set hero animations
            anim.runtimeAnimatorController = selectedHero.animOverride;
        }
    }

    /// <summary>
    /// Each returning ball calls this once. Only the first call in a volley places the marker at x
    /// and starts the wait, so the hero walks to where the first ball came back.
    /// </summary>
    internal void SetNewPos(float x)
    {
        cannonsReturned++;
        if (!newPosSet)
        {
            newPosSet = true;
            newPosMarker.transform.position = new Vector3(x, newPosMarker.transform.position.y, newPosMarker.transform.position.z);
            newPosMarker.enabled = true;
            StartCoroutine(WaitTillShootingOver(x));
        }
        // With a volley of 3, the third call clears cantMove; a single-ball volley clears it on
        // the first call.
        if (cannonAmount == 1 || cannonsReturned == cannonAmount)
        {
            cantMove = false;
        }
    }

    /// <summary>
    /// Checks once per fixed step until cantMove is cleared by SetNewPos or Stop, then starts the
    /// walk.
    /// </summary>
    IEnumerator WaitTillShootingOver(float x)
    {
        while (cantMove)
        {
            yield return new WaitForFixedUpdate();
        }
        StartCoroutine(MoveToNewPos(x));
    }

    IEnumerator MoveToNewPos(float x)
    {
        // Undoes any SpeedUp, locks both volley buttons and ends any launching still running
        // before the walk.
        Time.timeScale = 1;
        UI.manager.stopButton.interactable = false;
        UI.manager.speedUpButton.interactable = false;
        StopLaunchRoutine();
        Vector3 newPos = anim.transform.position;
        newPos.x = x;
        if (anim.transform.position.x < x)
        {
            anim.SetTrigger("right");
        }
        else if (anim.transform.position.x > x)
        {
            anim.SetTrigger("left");
        }
        // MoveTowards moves at most walkSpeed units per fixed step and lands exactly on newPos, so
        // the loop ends. A 2.5-unit gap at speed 1 takes three steps. If x already equals the
        // position, no step is taken.
        while (anim.transform.position != newPos)
        {
            yield return new WaitForFixedUpdate();
            anim.transform.position = Vector3.MoveTowards(anim.transform.position, newPos, walkSpeed);
        }
        anim.SetTrigger("idle");
        newPosMarker.enabled = false;
        // Reached only after the hero stands on the new spot.
        MoveDownMonsters.manager.CreateLine();
    }

    /// <summary>
    /// Resets the per-volley state (newPosSet, cannonsReturned, canShoot, cantMove) before the
    /// launch coroutine starts, so SetNewPos counts from zero.
    /// </summary>
    void LaunchCannons(Vector3 dir)
    {
        UI.manager.EnablePowers(false);
        MoveDownMonsters.manager.StopWarning();
        UI.manager.stopButton.interactable = UI.manager.speedUpButton.interactable = true;
        anim.SetTrigger("shoot");
        newPosSet = false;
        canShoot = false;
        cantMove = true;
        cannonsReturned = 0;
        dir.z = 0;
        launchCannonRoutine = StartCoroutine(LaunchCannonsRoutine(dir));
    }

    /// <summary>
    /// Below the cap, the volley grows. Past the cap, cannonAmount stays at maxCannons and the
    /// overflow becomes extra-damage balls; when those would exceed maxCannons, baseDamage rises by
    /// one and the remainder carries over. With max 5, amount 4 and add 3: overflow 2, amount 5,
    /// extra 2, fill 0.4. A later add of 3 with extra 4 gives 7 &gt; 5, so baseDamage + 1 and extra
    /// 2.
    /// </summary>
    internal void AddCannons(int addAmount)
    {
        if (addAmount == 0)
        {
            return;
        }
        totalCannons += addAmount;
        if (cannonAmount + addAmount > maxCannons)
        {
            // The first overflow reveals the two-tier damage panel with its starting labels.
            if (!lowerDamageGO.activeInHierarchy)
            {
                lowerDamageGO.SetActive(true);
                lowerDamageText.text = "1";
                higherDamageText.text = "2";
                damageBarCurDamageText.text = "X2";
            }
            int overflowCannons = cannonAmount + addAmount - maxCannons;
            cannonAmount = maxCannons;
            if (extraDamageCannonsNum + overflowCannons > maxCannons)
            {
                int restCannons = extraDamageCannonsNum + overflowCannons - maxCannons;
                baseDamage++;
                extraDamageCannonsNum = restCannons;
                lowerDamageText.text = baseDamage.ToString();
                higherDamageText.text = (baseDamage + 1).ToString();
                damageBarCurDamageText.text = "X" + higherDamageText.text;
            }
            else
            {
                extraDamageCannonsNum += overflowCannons;
            }
            // Splits the capped volley into normal and extra-damage counts; the slider shows the
            // extra share of maxCannons.
            lowerDamageBallsText.text = (maxCannons - extraDamageCannonsNum).ToString();
            higherDamageBallsText.text = extraDamageCannonsNum.ToString();
            damageBarSliderImage.fillAmount = (float)extraDamageCannonsNum / (int)maxCannons;
        }
        else
        {
            cannonAmount += addAmount;
            higherDamageBallsText.text = cannonAmount.ToString();
            // Below the cap, the slider shows volley size over maxCannons, for example 3 of 5
            // gives 0.6.
            damageBarSliderImage.fillAmount = (float)cannonAmount / (int)maxCannons;
        }
        damageBarNumBallsText.text = totalCannons.ToString();
    }

    /// <summary>
    /// Copies extraDamageCannonsNum so the first N balls of this volley get baseDamage + 1 and the
    /// rest get baseDamage, with one ball per cannonInterval. Trail colour uses index damage - 1,
    /// or damageColors[0] if that index is past the array. With baseDamage 2, extra 2 and amount 5,
    /// balls 1-2 deal 3 with colour [2] and balls 3-5 deal 2 with colour [1].
    /// </summary>
    IEnumerator LaunchCannonsRoutine(Vector3 dir)
    {
        int damageCannons = extraDamageCannonsNum;
        for (int i = 0; i < cannonAmount; i++)
        {
            MyAudio.manager.PlaySound(MyAudio.manager.castProjectile);
            GameObject cannon = cannonPooler.GetActivePooledObject();
            cannon.transform.position = attackPoint.position;
            Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90);
            cannon.transform.rotation = rotation;
            // The impulse is dir as passed, so its length sets the launch strength.
            cannon.GetComponent<Rigidbody2D>().AddForce(dir, ForceMode2D.Impulse);
            cannon.GetComponent<CircleCollider2D>().enabled = true;
            CannonMove cannonMove = cannon.GetComponent<CannonMove>();
            Color color = damageColors[0];
            if (damageCannons-- > 0)
            {
                if (baseDamage < damageColors.Length)
                {
                    color = damageColors[baseDamage];
                }
                cannonMove.damage = baseDamage + 1;
            }
            else
            {
                if (baseDamage - 1 < damageColors.Length)
                {
                    color = damageColors[baseDamage - 1];
                }
                cannonMove.damage = baseDamage;
            }
            cannon.GetComponent<TrailRenderer>().materials[0].SetColor("_Color", color);
            yield return new WaitForSeconds(cannonInterval);
        }
        // Idle plays once the last ball has left, not when the balls return.
        anim.SetTrigger("idle");
    }

    /// <summary>
    /// Time scale stays at mult until MoveToNewPos or the no-return branch of Stop sets it back to
    /// 1.
    /// </summary>
    public void SpeedUp(float mult)
    {
        UI.manager.speedUpButton.interactable = false;
        Time.timeScale = mult;
    }

    void StopLaunchRoutine()
    {
        if (launchCannonRoutine != null)
        {
            StopCoroutine(launchCannonRoutine);
        }
    }

    public void Stop()
    {
        //Disable buttons
        UI.manager.stopButton.interactable = false;
        UI.manager.speedUpButton.interactable = false;
        MyAudio.manager.PlaySound(MyAudio.manager.stopProjectiles);
        //Stop cannons' launching
        StopLaunchRoutine();
        //Disable cannons in the scene
        foreach (Transform item in cannonPooler.transform)
        {
            if (item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);
            }
        }
        //Disable earth bomb smoke effects
        foreach (Transform item in GridPowerUps.manager.earthBombEffectPooler.transform)
        {
            if (item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);
            }
        }
        //Force all power animators to finish quickly
        MoveDownMonsters.manager.numPowersActive = 0;
        // If a ball already returned, clearing cantMove lets WaitTillShootingOver walk the hero
        // there. Otherwise there is no new spot, so the hero idles, the next line is made and
        // normal speed is restored here.
        if (newPosSet)
        {
            cantMove = false;
        }
        else
        {
            anim.SetTrigger("idle");
            MoveDownMonsters.manager.CreateLine();
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Raycasts through the EventSystem at the mouse, or at the tracked touch while fingers are
    /// down, and keeps only hits on the layer named UI. The loop advances i only when it keeps an
    /// entry, so RemoveAt does not skip the next element.
    /// </summary>
    internal ObscuredBool IsPointerOverUIObject()
    {
        if (Input.touchCount == 0)
        {
            mouseData.x = Input.mousePosition.x;
            mouseData.y = Input.mousePosition.y;
            eventDataCurrentPosition.position = mouseData;
        }
        else
        {
            mouseData.x = GetSameTouch().position.x;
            mouseData.y = GetSameTouch().position.y;
            eventDataCurrentPosition.position = mouseData;
        }
        results.Clear();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        for (int i = 0; i < results.Count;)
        {
            if (!LayerMask.LayerToName(results[i].gameObject.layer).Equals("UI"))
            {
                results.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        return results.Count > 0;
    }

}
