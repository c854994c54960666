/*
 * Shows the end-of-match result banner and removes itself after a set time. Start turns the shared
 * winner and game-over reason into a winteam code: 1 for a red win, 2 for a blue win, 3 for a draw
 * and 4 for the Message_HeadRefereeTerminatesGame case. It fills resultLabel1 with the outcome for
 * this client's team and resultLabel2 with the reason. Update waits textDelay seconds and, for a
 * red or blue win only, plays a DOTween sequence that reveals and animates textObject. Separately,
 * Update destroys the object after textDestroy seconds, and OnDestroy then asks UIWidgetFactory
 * for the validate item.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;

public class Terminate2020Animation : MonoBehaviour
{
    public GameObject bg = null;
    public GameObject textObject = null;
    public Text resultLabel1 = null;
    public Text resultLabel2 = null;
    public float bangDelay;
    /// <summary>
    /// Seconds from Start until the text sequence is built.
    /// </summary>
    public float textDelay;
    /// <summary>
    /// Seconds from Start until this object destroys itself, counted separately from textDelay.
    /// </summary>
    public float textDestroy;
    /// <summary>
    /// Derived once in Start from WinTeamID and GameOverReason; drives both label selection and
    /// whether the text animation plays.
    /// </summary>
    private int winteam;
    private float textDelayTimer = 0;
    private float destroyTimer = 0;
    /// <summary>
    /// Ensures the sequence is built only once after textDelay passes.
    /// </summary>
    private bool isTextPlayed;
    private ClientDataManager m_data;

    // Use this for initialization
    private void Start()
    {
        m_data = ClientDataManager.Instance;
        isTextPlayed = false;
        this.bg.SetActive(true);
        this.textObject.SetActive(false);

        // Example: WinTeamID 3 with GameOverReason 8 gives 4; WinTeamID 3 with any other reason,
        // or any value outside 1 to 3 such as 0, gives 3.
        if (m_data.WinTeamID == 1) {
            winteam = 1;
        } else if (m_data.WinTeamID == 2) {
            winteam = 2;
        } else if (m_data.WinTeamID == 3 && m_data.GameOverReason == 8)  //平触退出比赛
        {
            winteam = 4;
        } else {
            winteam = 3;
        }
        if (winteam == 1) {
            // A client whose team is not RED, including one on neither team, is shown the loss
            // text when red wins.
            if (ClientDataManager.Instance.ClientTeamID == TEAM.RED) {
                resultLabel1.text = LanguageManager.GetString("Message_Win");
            } else {
                resultLabel1.text = LanguageManager.GetString("Message_Failed");
            }
        } else if (winteam == 2) {
            if (ClientDataManager.Instance.ClientTeamID == TEAM.RED) {
                resultLabel1.text = LanguageManager.GetString("Message_Failed");
            } else {
                resultLabel1.text = LanguageManager.GetString("Message_Win");
            }
        } else if (winteam == 3) {
            resultLabel1.text = LanguageManager.GetString("Message_Draw");
            // Draw and termination hide the reason label, but the switch below still writes its
            // text.
            this.resultLabel2.gameObject.SetActive(false);
        } else if (winteam == 4) {
            resultLabel1.text = LanguageManager.GetString("Message_HeadRefereeTerminatesGame");
            this.resultLabel2.gameObject.SetActive(false);
        }
        // A reason not listed here leaves resultLabel2's text unchanged.
        switch (ClientDataManager.Instance.GameOverReason) {
            case (int)GameResultType.GameType_DestoryBase:
                // Base destruction fills the label only for a red or blue win; winteam 3 or 4
                // leaves it unchanged.
                if (winteam == 1) {
                    if (ClientDataManager.Instance.ClientTeamID == TEAM.RED) {
                        resultLabel2.text = LanguageManager.GetString("Message_DestoryEnemyBase");
                    } else {
                        resultLabel2.text = LanguageManager.GetString("Message_OurBaseDestoryed");
                    }
                } else if (winteam == 2) {
                    if (ClientDataManager.Instance.ClientTeamID == TEAM.RED) {
                        resultLabel2.text = LanguageManager.GetString("Message_OurBaseDestoryed");
                    } else {
                        resultLabel2.text = LanguageManager.GetString("Message_DestoryEnemyBase");
                    }
                }
                break;
            case (int)GameResultType.GameType_LifeResult:
                resultLabel2.text = LanguageManager.GetString("Message_RobotAllDeath");
                break;
            case (int)GameResultType.GameType_BaseBlood:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationBaseHP");
                break;
            case (int)GameResultType.GameType_AllBlood:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationALLRemainingHP");
                break;
            case (int)GameResultType.GameType_BaseBloodTime:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationBaseHP");
                break;
            case (int)GameResultType.GameType_Manual1:
                resultLabel2.text = LanguageManager.GetString("Message_ManualDetermination");
                break;
            case (int)GameResultType.GameType_Manual2:
                resultLabel2.text = LanguageManager.GetString("Message_ManualDetermination");
                break;
            case (int)GameResultType.GameType_Manual3:
                resultLabel2.text = LanguageManager.GetString("Message_ManualDetermination");
                break;
            case (int)GameResultType.GameType_ALLATKHP:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationALLATKHP");
                break;
            case (int)GameResultType.GameType_BaseOffline:
                resultLabel2.text = LanguageManager.GetString("Message_BaseOffineLong");
                break;
            case (int)GameResultType.GameType_AllHPRatio:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationALLRemainingHP");
                break;
            case (int)GameResultType.GameType_GuardHP:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationSentryHP");
                break;
            case (int)GameResultType.GameType_OutpostHP:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationOutpostHP");
                break;
            case (int)GameResultType.GameType_ALLATK_ROSTER:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationALLATKHP");
                break;
            case (int)GameResultType.GameType_ALLHPRatio_ROSTER:
                resultLabel2.text = LanguageManager.GetString("Message_TimeDeterminationALLRemainingHP");
                break;
            case (int)GameResultType.GameType_SMALL_BUFF:
                resultLabel2.text = LanguageManager.GetString("Message_WinReason16");
                break;
            case (int)GameResultType.GameType_BIG_BUFF:
                resultLabel2.text = LanguageManager.GetString("Message_WinReason17");
                break;
            case (int)GameResultType.GameType_MINE_NUM:
                resultLabel2.text = LanguageManager.GetString("Message_WinReason18");
                break;
            case (int)GameResultType.GameType_OWNED_ORE_BUFF:
                resultLabel2.text = LanguageManager.GetString("Message_WinReason19");
                break;
        }
    }

    private void Update()
    {
        textDelayTimer += Time.deltaTime;
        // textDelayTimer keeps growing after this, but isTextPlayed stops the block from running
        // again.
        if (!isTextPlayed && textDelayTimer > this.textDelay) {
            isTextPlayed = true;
            if (winteam == 1 || winteam == 2) {
                Sequence sequenceText = DOTween.Sequence();
                // These two branches cover a client not on the winning team, which gets the
                // label's Shadow and Outline disabled and a shorter 1.5 s lead-in; the winner
                // waits 2 s.
                if (m_data.WinTeamID == 1 && ClientDataManager.Instance.ClientTeamID != TEAM.RED) {
                    this.resultLabel2.gameObject.GetComponent<Shadow>().enabled = false;
                    this.resultLabel2.gameObject.GetComponent<Outline>().enabled = false;
                    sequenceText.AppendInterval(1.5f);
                } else if (m_data.WinTeamID == 2 && ClientDataManager.Instance.ClientTeamID != TEAM.BLUE) {
                    this.resultLabel2.gameObject.GetComponent<Shadow>().enabled = false;
                    this.resultLabel2.gameObject.GetComponent<Outline>().enabled = false;
                    sequenceText.AppendInterval(1.5f);
                } else {
                    sequenceText.AppendInterval(2.0f);
                }
                // textObject was hidden in Start and becomes visible only here, so for a draw or
                // termination it stays hidden.
                sequenceText.AppendCallback(() => {
                    this.textObject.SetActive(true);                                // 显示文字对象
                });
                // 添加文字动画效果：缩放
                sequenceText.Append(this.textObject.transform.DOScale(1, 0.125f).SetEase(Ease.InQuad));
                // Join runs the move alongside the scale, so both take the same 0.125 s with an
                // InQuad ease.
                sequenceText.Join(this.textObject.transform.DOLocalMoveY(-115, 0.125f).SetEase(Ease.InQuad));
            }
        }

        destroyTimer += Time.deltaTime;
        // This check does not wait for the text sequence; a textDestroy shorter than textDelay
        // plus the lead-in removes the object before the text appears.
        if (destroyTimer > this.textDestroy) {
            Destroy(this.gameObject);
        }
    }
    private void OnDestroy()
    {
        // Runs whenever the banner is destroyed, including by the timed Destroy in Update.
        UIWidgetFactory.Instance.CreateValidateItem();
    }
}
