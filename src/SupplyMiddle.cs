/*
 * Drives the centre of the resupply panel each frame. It copies the parent's purchasable ammo
 * count into a label. Then it picks one display state from the left and right gate codes and sets
 * the message frame, status label, colors and animations to match. Warnings start the animations,
 * and ordinary states stop them. SupplyItem must call InitParent before the first
 * Update, because every read goes through the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupplyMiddle : MonoBehaviour {


    public Text middle_leftBulletsLabel;

    public Text middle_supplyStateLabel;

    public Image middle_messageFrame;

    public Text middle_messgeLabel;

    public TransAlpha borderAni;

    public TransAlpha messageAni;

    private SupplyItem m_parent;
    private ClientDataManager m_data;

    private int m_bullets;


    private void Start()
    {
        m_data = ClientDataManager.Instance;
    }

    /// <summary>
    /// The count is written before SwitchEffect, so an effect that overrides the text, such as
    /// offline's zero, wins each frame.
    /// </summary>
    private void Update()
    {
        m_bullets = m_parent.allBullets;
        middle_leftBulletsLabel.text = "" + m_bullets;
        SwitchEffect();
    }

    /// <summary>
    /// Priority across both gates runs: offline, error, empty stock, quota limit, coin shortage,
    /// then this robot's own normal or reloading state, occupied, entered forced reload and forced
    /// reload. For example, left Occupy with right BulletEmpty shows the empty-stock warning. If
    /// nothing matches, as when both are None, the previous display stays.
    /// </summary>
    private void SwitchEffect()
    {
        int leftEffect = m_parent.leftData.effect;
        int rightEffect = m_parent.rightData.effect;

        if (leftEffect == SupplyUIEffect.ClientOfflineEffect || rightEffect == SupplyUIEffect.ClientOfflineEffect)
        {
            ClientOfflineEffect();
            return;
        }

        if (leftEffect == SupplyUIEffect.ErrorWithNotIdie || rightEffect == SupplyUIEffect.ErrorWithNotIdie) {
            SupplyErrorEffect();
            return;
        }

        if (leftEffect == SupplyUIEffect.BulletEmptyEffect || rightEffect == SupplyUIEffect.BulletEmptyEffect)
        {
            UsableBulletIsEmptyEffect();
            return;
        }

        if (leftEffect == SupplyUIEffect.ReachTheUpperLimit || rightEffect == SupplyUIEffect.ReachTheUpperLimit)
        {
            ReachedUpperLimit();
            return;
        }
        if (leftEffect == SupplyUIEffect.CoinNotEnough || rightEffect == SupplyUIEffect.CoinNotEnough)
        {
            NoEnoughCoin();
            return;
        }

        // The left gate is tested before the right, so if both report this robot, the left gate's
        // state is shown.
        if (m_parent.leftData.isSelf)
        {
            if (leftEffect == SupplyUIEffect.NormalEffect)
            {
                NormolEffect();
                return;
            }

            if (leftEffect == SupplyUIEffect.FreedEffect)
            {
                SupplyFreedEffect();
                return;
            }

        }

        if (m_parent.rightData.isSelf)
        {
            if (rightEffect == SupplyUIEffect.NormalEffect)
            {
                NormolEffect();
                return;
            }

            if (rightEffect == SupplyUIEffect.FreedEffect)
            {
                SupplyFreedEffect();
                return;
            }

        }

        // Reached only when neither gate shows this robot in a normal or reloading state.
        if (leftEffect == SupplyUIEffect.OccupyEffect || rightEffect == SupplyUIEffect.OccupyEffect)
        {
            SupplyOccupyEffect();
            return;
        }

        if (leftEffect == SupplyUIEffect.InCompelEffect || rightEffect == SupplyUIEffect.InCompelEffect)
        {
            InCompelEffect();
            return;
        }

        if (leftEffect == SupplyUIEffect.OutCompelEffect || rightEffect == SupplyUIEffect.OutCompelEffect)
        {
            OutCompelEffect();
            return;
        }
    }

    /// <summary>
    /// Shown when a gate's state is neither Idle nor Freed; the count stays white.
    /// </summary>
    private void SupplyErrorEffect()
    {
        SetMiddleMessage(LanguageManager.GetString("Message_AbnormalSupplyStation"));
        middle_leftBulletsLabel.color = Color.white;
        middle_supplyStateLabel.text = string.Empty;
        PlayAnimation();
    }

    /// <summary>
    /// Overwrites the count written in Update with a red 0.
    /// </summary>
    private void ClientOfflineEffect()
    {
        SetMiddleMessage(LanguageManager.GetString("Message_DisconnectedServer"));
        middle_leftBulletsLabel.text = "0";
        middle_leftBulletsLabel.color = Color.red;
        middle_supplyStateLabel.text = string.Empty;
        PlayAnimation();
    }

    private void UsableBulletIsEmptyEffect()
    {
        SetMiddleMessage(LanguageManager.GetString("Message_NoBullet"));
        middle_leftBulletsLabel.color = Color.white;
        middle_supplyStateLabel.text = string.Empty;
        PlayAnimation();
    }

    /// <summary>
    /// The quota and coin warnings paint the count red, unlike the white count for empty stock.
    /// </summary>
    private void ReachedUpperLimit() {
        SetMiddleMessage(LanguageManager.GetString("ReloadingPanel_ReachUpperLimit"));
        middle_leftBulletsLabel.color = Color.red;
        middle_supplyStateLabel.text = string.Empty;
        PlayAnimation();
    }

    private void NoEnoughCoin() {
        SetMiddleMessage(LanguageManager.GetString("ReloadingPanel_NoEnoughCoin"));
        middle_leftBulletsLabel.color = Color.red;
        middle_supplyStateLabel.text = string.Empty;
        PlayAnimation();
    }

    /// <summary>
    /// Reloading at this robot's gate: yellow status text and count, with no warning message.
    /// </summary>
    private void SupplyFreedEffect()
    {
        
        SetMiddleMessage(string.Empty);
        middle_supplyStateLabel.text = LanguageManager.GetString("ReloadingPanel_Reloading");
        middle_supplyStateLabel.color = m_parent.yellowColor;
        middle_leftBulletsLabel.color = m_parent.yellowColor;
        StopAllCoroutines();
        StopAnimation();
    }

    private void SupplyOccupyEffect()
    {
        SetMiddleMessage(string.Empty);
        middle_supplyStateLabel.text = string.Empty;
        middle_leftBulletsLabel.color = Color.white;
        StopAllCoroutines();
        StopAnimation();
    }

    private void OutCompelEffect()
    {
        SetMiddleMessage(LanguageManager.GetString("ReloadingPanel_ForcedReloading"));
        middle_supplyStateLabel.text = string.Empty;
        middle_leftBulletsLabel.color = Color.white;
        StopAllCoroutines();
        StopAnimation();
    }

    private void InCompelEffect()
    {
        SetMiddleMessage(string.Empty);
        middle_leftBulletsLabel.color = Color.white;
        middle_supplyStateLabel.text = LanguageManager.GetString("Message_EnterForcedReload");
        middle_supplyStateLabel.color = m_parent.yellowColor;
        StopAllCoroutines();
        StopAnimation();
    }

    private void NormolEffect()
    {
        SetMiddleMessage(string.Empty);
        middle_leftBulletsLabel.color = Color.white;
        middle_supplyStateLabel.text = LanguageManager.GetString("ReloadingPanel_ChooseNumberBombs");
        middle_supplyStateLabel.color = m_parent.greenColor;
        StopAllCoroutines();
        StopAnimation();
    }

    public void InitParent(SupplyItem _parent) {
        m_parent = _parent;
    }

    /// <summary>
    /// An empty message hides the label and frame, and anything else shows them; the text and
    /// sprite below are set in both cases.
    /// </summary>
    public void SetMiddleMessage(string msg)
    {
        if (msg == string.Empty)
        {
            middle_messgeLabel.gameObject.SetActive(false);
            middle_messageFrame.gameObject.SetActive(false);
        }
        else
        {
            middle_messgeLabel.gameObject.SetActive(true);
            middle_messageFrame.gameObject.SetActive(true);
        }
        // The forced-reloading message is matched by its translated text. It gets the explain
        // frame and a longer warning in place of the message itself.
        if (msg == LanguageManager.GetString("ReloadingPanel_ForcedReloading"))
        {
            middle_messgeLabel.color = Color.white;
            middle_messageFrame.sprite = SpriteManager.Get("supply_middle_explain_frame");
            middle_messageFrame.SetNativeSize();
            
            // Pads the native sprite size by 30 on each axis, and the label is then made twice the
            // frame: a 200 by 80 sprite gives a 230 by 110 frame and a 460 by 220 label.
            middle_messageFrame.rectTransform.sizeDelta = new Vector2(middle_messageFrame.rectTransform.sizeDelta.x + 30, middle_messageFrame.rectTransform.sizeDelta.y + 30);
            middle_messgeLabel.rectTransform.sizeDelta = new Vector2(middle_messageFrame.rectTransform.sizeDelta.x * 2f, middle_messageFrame.rectTransform.sizeDelta.y * 2);
            middle_messgeLabel.text = "\n" + LanguageManager.GetString("ReloadingPanel_WarningToForcedReloading");
        }
        else
        {
            // Any other message, already translated, is shown as it is in red text on the warning
            // panel sprite at native size, with the label again twice the frame.
            middle_messgeLabel.text = msg;
            middle_messgeLabel.color = m_parent.redColor;
            middle_messageFrame.sprite = SpriteManager.Get("supply_warningpanel");
            middle_messageFrame.SetNativeSize();
            middle_messgeLabel.rectTransform.sizeDelta = new Vector2(middle_messageFrame.rectTransform.sizeDelta.x * 2f, middle_messageFrame.rectTransform.sizeDelta.y * 2);
        }
    }

    /// <summary>
    /// Hides the message parts without touching their text or sprites.
    /// </summary>
    public void HideMiddleMessage()
    {
        if (middle_messgeLabel.gameObject.activeSelf) {
            middle_messgeLabel.gameObject.SetActive(false);
        }
        if (middle_messageFrame.gameObject.activeSelf) {
            middle_messageFrame.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only animations that are not running get started, so warnings can call this every frame
    /// without restarting them.
    /// </summary>
    public void PlayAnimation() {
        if (!borderAni.IsRunning()) {
            borderAni.StartByOne();
        }
        if (!messageAni.IsRunning()) {
            messageAni.StartByOne();
        }
    }

    /// <summary>
    /// Mirrors PlayAnimation: StopAndFull is called only on animations that are running.
    /// </summary>
    public void StopAnimation() {
        if (borderAni.IsRunning()) {
            borderAni.StopAndFull();
        }
        if (messageAni.IsRunning()) {
            messageAni.StopAndFull();
        }
    }




}
