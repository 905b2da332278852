using System;
using UnityEngine;

public class UIFriendInviteItem : MonoBehaviour
{
    public UILabel lblNickname;
    public UILabel lblGold;
    public MnDownloadTexture texProfile;
    public UISprite sprProfileEmpty; // 프로필 이미지가 없을 때 표시
    public UIButton btnInvite;
    public int index;

    void Awake()
    {
        lblNickname = Util.GetComponent<UILabel>(gameObject, "lbl_name");
        lblGold = Util.GetComponent<UILabel>(gameObject, "lbl_gold");
        texProfile = Util.GetComponent<MnDownloadTexture>(gameObject, "spr_img/tex_profile");
        sprProfileEmpty = Util.GetComponent<UISprite>(gameObject, "spr_img/spr_profile_empty");
        btnInvite = Util.GetComponent<UIButton>(gameObject, "btn_invite");
        UIEventListener.Get(btnInvite.gameObject).onClick = OnInvite;
    }

    void Start()
    {
    }

    void OnInvite(GameObject go)
    {
        if(index >= AccountInfo.invitableFriends.Count)
        {
            return;
        }

        if(AccountInfo.kakaoFriendInviteCount >= GlobalData.KAKAO_FRIEND_INVITE_TOTAL_LIMIT)
        {
            UIManager.Verify(Tm.Text("T_UI_FRIEND_INVITE_TOTAL_LIMIT"), null);
            return;
        }

        FriendInfo friendInfo = AccountInfo.invitableFriends[index];
        if (friendInfo.isAllowedMsg)
        {
            UIManager.OkCancel(Tm.Text("T_UI_FRIEND_INVITE_VERIFY"), () =>
            {
                TMnSingleton<MnPlatformManager>.Instance.RequestKakaoInvite(friendInfo.uuid, AccountInfo.nickname, "257");
            });
        }
        else
        {
            UIManager.Verify(Tm.Text("T_UI_KAKAO_MSG_DENY"), null);
        }
    }

    public void SetData(int index)
    {
        FriendInfo info = AccountInfo.invitableFriends[index];
        this.index = index;
        lblNickname.text = info.nickname;

        int invitationReward = GlobalData.KAKAO_FRIEND_INVITE_REWARD_PER_PERSON;
        SpecialEventInfo specialEventInfo = AccountInfo.GetSpecialEvent(SpecialEventType.InviteFriend);
        if (specialEventInfo != null)
        {
            int eventValue = (int)Mathf.Round(invitationReward * specialEventInfo.tblSpecialEvent.Value1 * 0.01f);
            invitationReward += eventValue;
        }

        lblGold.text = invitationReward.ToString();
        if (string.IsNullOrEmpty(info.thumbnailImage))
        {
            sprProfileEmpty.gameObject.SetActive(true);
            texProfile.Clear();
        }
        else
        {
            sprProfileEmpty.gameObject.SetActive(false);
            texProfile.Refresh(info.thumbnailImage);
        }

        // 최근 초대했다면 버튼 비활성화 상태로 변경한다
        string platform = string.Empty;
#if UNITY_ANDROID
        platform = "android";
#elif (UNITY_IPHONE || UNITY_IOS)
        platform = "ios";
#endif

        bool isValid = (platform.CompareTo(info.talkOs) == 0); // 단말의 플랫폼을 기준으로 모바일 친구만 표시
        if (isValid == true)
        {
            isValid = info.isAllowedMsg; // 카카오톡 메시지 전송 허용자만 대상
        }
        
        if (isValid == true && AccountInfo.kakaoFriendInvites.ContainsKey(info.uuid) == true)
        {
            TimeSpan inviteCoolTime = AccountInfo.ServerNow - AccountInfo.kakaoFriendInvites[info.uuid];
            if(inviteCoolTime.Days < GlobalData.KAKAO_FRIEND_INVITE_LIMIT_DAY)
            {
                isValid = false; // 일정 시간이 지나기 전까지는 다시 초대할 수 없다.
            }
        }

        Util.SetButtonEnable(btnInvite.gameObject, isValid);
    }
}
