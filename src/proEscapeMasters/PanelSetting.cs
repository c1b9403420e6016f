/*
 * Shows three on/off switches for sound effects, background music and vibration. Each switch is
 * stored in PlayerPrefs as "true" or "false" and is drawn by moving the toggle's Head knob to x =
 * 70 for on or -70 for off. _OnInit finds the controls and attaches the change handlers, and
 * _AddEvent loads the saved states. Each switch handler plays a click sound, writes its key and
 * moves the knob; the music switch also starts or stops the background track.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


namespace proEscapeMasters
{
	/// <summary>
	/// 设置面板
	/// </summary>
	public class PanelSetting : BasePanel {
		private Toggle m_togSound;
		private Transform m_tranSound;//音效
		private Toggle m_togMusicBg;
		private Transform m_tranMusic;//背景音乐
		private Toggle m_togShake;
		private Transform m_tranShake;//震动
		private Button m_btnExit;


		public PanelSetting(){
			ABpath("Panel/PanelSetting");
		}

		protected override void _OnInit(){
			m_togSound = m_myTran.Find ("Toggle1").GetComponent<Toggle> ();
			m_tranSound =m_myTran.Find ("Toggle1/Head").transform;
			m_togMusicBg = m_myTran.Find ("Toggle2").GetComponent<Toggle> ();
			m_tranMusic = m_myTran.Find ("Toggle2/Head").transform;
			m_togShake = m_myTran.Find ("Toggle3").GetComponent<Toggle> ();
			m_tranShake = m_myTran.Find ("Toggle3/Head").transform;
			// The close button is the child named Cloth.
			m_btnExit = m_myTran.Find ("Cloth").GetComponent<Button> ();
			CountIsOn ();
			MyAddEvent ();
		}

		private void CountIsOn(){
			
		}

		protected override void _AddEvent(){
			// Any stored value other than "false" counts as on, including a missing key read as an
			// empty string, so all switches default to on.
			m_togSound.isOn = UnityEngine.PlayerPrefs.GetString ("FMouseSwitch") != "false";
			m_tranSound.localPosition = new Vector3 ((m_togSound.isOn ? 70 : -70),0,0);
			m_togMusicBg.isOn = UnityEngine.PlayerPrefs.GetString ("BGSoundSwitch") != "false";
			m_tranMusic.localPosition = new Vector3 ((m_togMusicBg.isOn ? 70 : -70),0,0);
			m_togShake.isOn = UnityEngine.PlayerPrefs.GetString ("ShakeSwitch")!= "false";
			m_tranShake.localPosition = new Vector3 ((m_togShake.isOn ? 70 : -70),0,0);
		}

		private void MyAddEvent(){
			m_togSound.onValueChanged.AddListener (__OnSound);
			m_togMusicBg.onValueChanged.AddListener (__OnMusicBg);
			m_togShake.onValueChanged.AddListener (__OnShake);
			m_btnExit.onClick.AddListener (__OnExit);
		}

		private void __OnSound(bool bo){
			MainManager.Instance.PlayAudio (2);
			if (bo) {
				PlayerPrefs.SetString ("FMouseSwitch", "true");
				m_tranSound.localPosition = new Vector3 (70,0,0);
			} else {
				PlayerPrefs.SetString ("FMouseSwitch", "false");
				m_tranSound.localPosition = new Vector3(-70,0,0);
			}
		}

		private void __OnMusicBg(bool bo){
			MainManager.Instance.PlayAudio (2);
			if (bo) {
				PlayerPrefs.SetString ("BGSoundSwitch", "true");
				m_tranMusic.localPosition = new Vector3 (70,0,0);
				// Turning music on starts background track 0; turning it off stops the track
				// through SwitchBgAudio.
				MainManager.Instance.PlayBgAudio (0);
			} else {
				PlayerPrefs.SetString ("BGSoundSwitch", "false");
				m_tranMusic.localPosition = new Vector3 (-70,0,0);
				MainManager.Instance.SwitchBgAudio (false);
			}

		}

		private void __OnShake(bool bo){
			MainManager.Instance.PlayAudio (2);
			if (bo) {
				PlayerPrefs.SetString ("ShakeSwitch", "true");
				m_tranShake.localPosition = new Vector3 (70,0,0);
			} else {
				PlayerPrefs.SetString ("ShakeSwitch", "false");
				m_tranShake.localPosition = new Vector3 (-70,0,0);
			}
		}

		private void __OnExit(){
			MainManager.Instance.PlayAudio (2);
			// Hides only this panel; the switch states stay as the handlers wrote them.
			UIManager.Instance.HidePanel<PanelSetting> ();
		}
			
		protected override void _RemoveAtAll(){

		}
		protected override void _OnDestroy(){
			base._OnDestroy ();
		}
	}
}
