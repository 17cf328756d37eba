/*
 * Plays a timed skill banner: a Spine character is loaded, then the overlay, banner and label fade
 * and slide in, hold and leave in a fixed chain. Each step starts its tweens, stores the following
 * step in nextStep and arms a CountdownTimer, and Update fires nextStep once the timer elapses.
 * The chain runs ShowOverlay, ShowBanner, ShowSkillLabel, HideBanner, HideOverlay, HideSkillLabel.
 * The last step arms no timer; when its fade completes it removes the panel and invokes the
 * caller's callback. Every tween uses SetUpdate(true), so it runs independently of Time.timeScale.
 */
using UnityEngine;
using DG.Tweening;

public class SkillAnimPanel : MonoBehaviour
{
    public SkeletonAnimation spineAnim;
    public UISprite banner;
    public UISprite overlay;
    public UILabel skillLabel;
    public UIWidget rightAnchor;
    public UIWidget leftAnchor;
    public UIWidget borderAnchor;

    private CountdownTimer timer;
    private VoidDelegate postRoutine;
    private VoidDelegate nextStep;

    private BoundingBoxFollower follower;

    public void ShowOverlay()
    {
        DOTween.ToAlpha(() => overlay.color, c => overlay.color = c, 0.5f, 0.25f).SetUpdate(true);
        nextStep = ShowBanner;
        timer = new CountdownTimer(0.01f, true);
    }

    public void HideOverlay()
    {
        DOTween.ToAlpha(() => overlay.color, c => overlay.color = c, 0f, 0.25f).SetUpdate(true);
        nextStep = HideSkillLabel;
        timer = new CountdownTimer(0.02f, true);
    }

    public void ShowBanner()
    {
        DOTween.To(() => banner.fillAmount, f => banner.fillAmount = f, 1f, 0.3f).SetUpdate(true).SetEase(Ease.OutCirc);
        nextStep = ShowSkillLabel;

        spineAnim.transform.parent = null;
        var spinePos = spineAnim.transform.position;
        // Shifts the character so its bounding-box centre lands on leftAnchor. follower is created
        // only in AnimRoutine, so that call must come first.
        var newMainPos = spinePos + (leftAnchor.transform.position - follower.CurrentCollider.bounds.center);
        spineAnim.transform.DOMove(newMainPos, 0.3f).SetUpdate(true);

        timer = new CountdownTimer(0.05f, true);
    }

    public void HideBanner()
    {
        DOTween.To(() => banner.fillAmount, f => banner.fillAmount = f, 0f, 0.125f).SetUpdate(true).SetEase(Ease.InCirc);
        // Reparenting waits for the move to finish, so the character ends up under borderAnchor.
        spineAnim.transform.DOMove(borderAnchor.transform.position, 0.32f).SetUpdate(true).OnComplete(() =>
        {
            spineAnim.transform.parent = borderAnchor.transform;
        });

        nextStep = HideOverlay;
        timer = new CountdownTimer(0.1f, true);
    }

    public void ShowSkillLabel()
    {
        DOTween.ToAlpha(() => skillLabel.color, c => skillLabel.color = c, 1f, 0.3f).SetUpdate(true);
        skillLabel.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetUpdate(true);

        nextStep = HideBanner;
        timer = new CountdownTimer(0.65f, true);
    }

    public void HideSkillLabel()
    {
        skillLabel.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.21f).SetUpdate(true);
        DOTween.ToAlpha(() => skillLabel.color, c => skillLabel.color = c, 0f, 0.21f).SetUpdate(true).OnComplete(() =>
        {
            Singleton<GameManager>.Instance.viewManager.RemovePanel(gameObject);
            if (postRoutine != null)
                postRoutine();
        });
    }

    void Update()
    {
        if (timer != null)
        {
            timer.Update();

            if (timer.HasElapsed())
            {
                // The timer is cleared before nextStep runs, because the step usually assigns a
                // fresh timer that must not be wiped.
                timer = null;
                nextStep();
            }
        }
    }

    public void AnimRoutine(string skeleton, string skin, string skillName, VoidDelegate postRoutine)
    {
        this.postRoutine = postRoutine;

        SkeletonDataAsset skelAsset = Singleton<PartyFactory>.Instance.GetSkeleton(skeleton);
        spineAnim.skeletonDataAsset = skelAsset;

        // Skin fallback: the requested skin, else "player", else "default".
        if (skelAsset.GetSkeletonData(true).FindSkin(skin) != null)
        {
            spineAnim.initialSkinName = skin;
        }
        else if (skelAsset.GetSkeletonData(true).FindSkin("player") != null)
        {
            spineAnim.initialSkinName = "player";
        }
        else
        {
            spineAnim.initialSkinName = "default";
        }

        spineAnim.Reset();

        // A new follower is added on each call. Its collider supplies the bounds that ShowBanner
        // centres.
        follower =  spineAnim.gameObject.AddComponent<BoundingBoxFollower>();
        follower.slotName = "CharBounds";

        skillLabel.text = Singleton<StringsFactory>.Instance.GetString(skillName + "_NAME");

        ShowOverlay();
    }
}
