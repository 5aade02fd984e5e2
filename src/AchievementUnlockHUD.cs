/*
 * Shows achievement unlock notifications one at a time: Refresh looks up the achievement by id and
 * queues it, and CheckNotificationQueue starts a notification only when none is playing.
 * ShowNotification chains three iTween tweens on one timeline, dropping the board in, filling it
 * and raising it out after a pause. The final tween's completion clears isPlaying and pulls the
 * next queued entry, so queued unlocks play back to back.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class AchievementUnlockHUD :  UIHud
{
   public Image icon;
   public Image achvBoardImg;
   public TextMeshProUGUI achvTitle;
   public TextMeshProUGUI achvDesc;
   public RectTransform achvBoard;
   public Vector2 hidePos;
   public Vector2 showPos;

   /// <summary>
   /// Pending notifications; recreated empty in HudAwake.
   /// </summary>
   private Queue<RefAchievement> achvQueue = new Queue<RefAchievement>();
   private float dropTime = 0.5f;
   private float slideTime = 0.5f;
   private float showDelay = 2f;
   private float riseTime = 0.5f;
   /// <summary>
   /// True from ShowNotification until the rise tween completes; this keeps notifications from
   /// overlapping.
   /// </summary>
   private bool isPlaying = false;
   
   [Sirenix.OdinInspector.Button("Refresh")]
   public void DebugRefresh()
   {
      string testAchvRefId = "1";
      
      RefAchievement refAchv = MonoSingleton<GameData>.Instance.GetRefAchievementById(testAchvRefId);
      achvQueue.Enqueue(refAchv);
      CheckNotificationQueue();
   }

   public override void HudAwake()
   {
      achvQueue = new Queue<RefAchievement>();
      isPlaying = false;
      achvBoard.anchoredPosition = hidePos;
   }

   public override void Refresh(params object[] param)
   {
      // Expects param[0] to be the achievement id string; a value of any other type becomes null
      // through the as cast.
      string refAchvId = param.GetValue(0) as string;
      RefAchievement refAchv = MonoSingleton<GameData>.Instance.GetRefAchievementById(refAchvId);
      achvQueue.Enqueue(refAchv);
      CheckNotificationQueue();
   }

   void CheckNotificationQueue()
   {
      if ( achvQueue != null && achvQueue.Count > 0 && !isPlaying)
      {
         RefAchievement achv = achvQueue.Dequeue();
         ShowNotification(LocalizationManager.GetLocalizedText(achv.achievementName), AchievementManager.ParseAchievementDesc(achv), achv.achievementIcon);
      }
   }

   void ShowNotification(string title, string content, string sprite)
   {
      // Set first so a Refresh arriving during the animation only queues its entry.
      isPlaying = true;
      achvBoardImg.fillAmount = 0;
      achvTitle.text = title;
      achvDesc.text =content;
      // Text stays hidden until the fill tween finishes, so it never appears over an empty board.
      achvTitle.enabled = false;
      achvDesc.enabled = false;
      Addressables.LoadAssetAsync<Sprite>($"AchvSprite/{sprite}.png").Completed += op =>
      {
         icon.sprite = op.Result;
      };
      
      
      iTween.ValueTo(achvBoard.gameObject, iTween.Hash(
         "from", hidePos,
         "to", showPos,
         "time", dropTime,
         "easetype", iTween.EaseType.easeOutQuad,
         "onupdatetarget", gameObject,
         "onupdate", nameof(MovePanelPosition)));

      iTween.ValueTo(achvBoard.gameObject, iTween.Hash(
         "from", 0f,
         "to", 1f,
         "time", slideTime,
         "delay", dropTime,
         "easetype", iTween.EaseType.easeOutQuad,
         "onupdatetarget", gameObject,
         "onupdate", nameof(UpdateSliderFillAmount)
         , "oncompletetarget", gameObject
         ,   "oncomplete" , nameof(OnSlidingCompleted) 
      ));
      
      // Starts after drop, fill and display time: with the defaults, 0.5 + 0.5 + 2 = 3 seconds,
      // ending at 3.5 seconds.
      iTween.ValueTo(achvBoard.gameObject, iTween.Hash(
         "from", showPos,
         "to", hidePos,
         "time", riseTime,
         "delay", dropTime + slideTime + showDelay,
         "easetype", iTween.EaseType.easeInOutBack,
         "onupdatetarget", gameObject,
         "onupdate", nameof(MovePanelPosition)
         , "oncompletetarget", gameObject
         ,   "oncomplete" , nameof(OnNotificationComplete) 
      ));
   }

   void OnSlidingCompleted()
   {
      achvTitle.enabled = true;
      achvDesc.enabled = true;
   }

   void OnNotificationComplete()
   {
      // Cleared before checking the queue, otherwise CheckNotificationQueue would refuse to start
      // the next entry.
      isPlaying = false;
      CheckNotificationQueue();
   }

   void UpdateSliderFillAmount(float value)
   {
      achvBoardImg.fillAmount = value;
   }

   void MovePanelPosition(Vector2 position)
   {
      achvBoard.anchoredPosition = position;
   }
}
