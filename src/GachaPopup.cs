/*
 * Plays the skin unlock reveal in the shared popup view. Init hides the title, text and button,
 * and a coroutine started on show either cycles through eligible skins with slowing ticks and a
 * pulse animation or shows the unlocked skin at once. It then applies the skin to the player,
 * tells a visible shop to select it, and colours the text and glow by rarity. Title, text and
 * button then come back in turn. SetData must be called before showing, and the text colour saved
 * at init is restored on close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GachaPopup : Popup
{
    [SerializeField] AudioClip m_GachaSound;
    [SerializeField] AudioClip m_TickSound;

    List<SkinData> m_ElligibleSkins;
    SkinData m_UnlockedSkin;
    int m_NbSteps;
    int m_BaseIndex;

    Color m_InitialTextColor;

    Image m_Glow;

    /// <summary>
    /// Leaving the list null, or passing a Secret skin, makes the reveal immediate, and nbSteps and
    /// baseIndex only matter for the cycling.
    /// </summary>
    public void SetData(SkinData unlockedSkin,
        List<SkinData> elligibleSkins = null, int nbSteps = -1, int baseIndex = -1)
    {
        m_UnlockedSkin = unlockedSkin;
        m_ElligibleSkins = elligibleSkins;
        m_NbSteps = nbSteps;
        m_BaseIndex = baseIndex;
    }

    public override void OnInitialize(PopupView popupView)
    {
        popupView.buttons[0].gameObject.SetActive(false);
        popupView.titleUI.enabled = false;
        popupView.textUI.enabled = false;

        popupView.gachaSlotTransform.gameObject.SetActive(true);

        foreach (var gap in popupView.m_GachaGaps)
            gap.SetActive(true);

        m_InitialTextColor = popupView.textUI.color;

        // Found once and reused, and the true argument lets it find the glow image even while that
        // image is inactive.
        if (m_Glow == null)
            m_Glow = popupView.gachaSlotTransform.GetComponentInChildren<Image>(true);
    }

    public override void OnShow(PopupView popupView)
    {
        popupView.StartCoroutine(Gatcha_Coroutine(popupView));
    }

    IEnumerator Gatcha_Coroutine(PopupView popupView)
    {
        var gatchaImageTr = popupView.gachaSlotTransform;
        Vector2 scale = gatchaImageTr.localScale;

        var soundMgr = SingletonMB<SoundManager>.Instance;

        bool isRandom = m_ElligibleSkins != null;
        if (m_UnlockedSkin.Rarity == SkinRarity.Secret)
            isRandom = false;

        if (isRandom)
        {
            var skinMgr = SingletonMB<SkinManager>.Instance;
            float delay = skinMgr.minGachaDelay;
            float minDelay = delay;
            float maxDelay = skinMgr.maxGachaDelay;

            Vector2 bigScale = 2f * scale;
            gatchaImageTr.localScale = bigScale;

            for (int i = 0; i < m_NbSteps; i++)
            {
                // Wraps around the list: baseIndex 4 with 5 skins shows indices 4, 0, 1, 2, and so
                // on, so the last one shown is (baseIndex + nbSteps - 1) mod count.
                int skinIndex = (m_BaseIndex + i) % m_ElligibleSkins.Count;

                var selectedSkin = m_ElligibleSkins[skinIndex];
                popupView.textureImage.texture = selectedSkin.Texture;

                // The delay grows linearly from min to max over the steps, and with 10 steps the
                // last tick waits 90% of the way, never the max itself.
                delay = Mathf.Lerp(minDelay, maxDelay, (float)i / m_NbSteps);

                soundMgr.PlaySingle(m_TickSound, true);
                m_Glow.color = SingletonMB<ShopView>.Instance.GetRarityColor(selectedSkin.Rarity);

                yield return new WaitForSecondsRealtime(delay);
            }

            Vector2 animTargetScale = 1.2f * bigScale;
            // Three pulses, each 0.2 s up to 1.2 times the enlarged scale and 0.2 s back, about
            // 1.2 s in all.
            for (int i = 0; i < 3; i++)
            {
                // scale up
                float time = 0;
                while (time < 1)
                {
                    // Dividing by 0.2 makes time reach 1 after about 0.2 s of unscaled time, and
                    // Lerp clamps the overshoot on the final frame.
                    time += Time.unscaledDeltaTime / 0.2f;
                    gatchaImageTr.localScale = Vector2.Lerp(bigScale, animTargetScale, time);
                    yield return null;
                }

                // scale down
                time = 0;
                while (time < 1)
                {
                    time += Time.unscaledDeltaTime / 0.2f;
                    gatchaImageTr.localScale = Vector2.Lerp(animTargetScale, bigScale, time);
                    yield return null;
                }
            }

            // scale back down
            {
                float time = 0;
                while (time < 1)
                {
                    time += Time.unscaledDeltaTime / 0.2f;
                    // Returns from the doubled scale to the scale read at the start of the
                    // coroutine.
                    gatchaImageTr.localScale = Vector2.Lerp(bigScale, scale, time);
                    yield return null;
                }
            }

            yield return new WaitForSecondsRealtime(0.5f);
        }
        else  // the unlocked skin is already shown in one of the shop blocks so no selection need to be perform
        {
            popupView.textureImage.texture = m_UnlockedSkin.Texture;
        }

        SingletonMB<Player>.Instance.ApplySkin(m_UnlockedSkin);

        // Shop view might be currently displayed in background at the end of the animation
        // Let's notify it if it's there so that it could update its display
        if (SingletonMB<ShopView>.Instance != null
            && SingletonMB<ShopView>.Instance.gameObject.activeInHierarchy)
        {
            SingletonMB<ShopView>.Instance.SelectSkin(m_UnlockedSkin.Name);
        }

        var col = SingletonMB<ShopView>.Instance.GetRarityColor(m_UnlockedSkin.Rarity);
        popupView.textUI.text = SkinManager.GetLocalizedRarityName(m_UnlockedSkin.Rarity);
        popupView.textUI.color = col;
        m_Glow.color = col;

        // For Secret and Level skins, the rarity name just set is replaced by a congratulation
        // title and an unlocked message.
        if (m_UnlockedSkin.Rarity == SkinRarity.Secret || m_UnlockedSkin.Rarity == SkinRarity.Level)
        {
            var locMgr = SingletonMB<LocalizationManager>.Instance;
            popupView.titleUI.text = locMgr.GetLocalizedString(LocalizationKey.Popup_Congratulation);
            popupView.textUI.text = locMgr.GetLocalizedString(LocalizationKey.Popup_SecretBallUnlocked);
        }

        popupView.titleUI.enabled = true;
        // The staggered reveal only follows a random cycle, and the immediate path shows title,
        // text and button in the same frame.
        if (isRandom)
            yield return new WaitForSecondsRealtime(0.3f);

        popupView.textUI.enabled = true;
        if (isRandom)
            yield return new WaitForSecondsRealtime(0.3f);

        popupView.buttons[0].gameObject.SetActive(true);

        soundMgr.PlaySingle(m_GachaSound, true);
    }

    public override void OnClose(PopupView popupView)
    {
        popupView.textUI.color = m_InitialTextColor;
    }
}
