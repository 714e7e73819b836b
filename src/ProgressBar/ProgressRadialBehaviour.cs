using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ProgressBar.Utils;

//Namespace for Bhaviour Scripts
namespace ProgressBar{
	[RequireComponent(typeof(Image))]

	public class ProgressRadialBehaviour : MonoBehaviour, IIncrementable, IDecrementable{

		public static ProgressRadialBehaviour Instance;

		//Set the following fields in the prefab
		[SerializeField]
		private UnityEngine.UI.Text m_AttachedText;			// The manually attached text to display the current status
		public float ProgressSpeed;
		public bool TriggerOnComplete;						// Whether do trigger the OnCompleteMethods?
		[SerializeField]
		private OnCompleteEvent OnCompleteMethods;			// Callback methods

		//Private Variables
		private Image m_Fill;
		/// <summary>
		/// Target fill in the 0 to 1 range; TransitoryValue moves toward it every frame.
		/// </summary>
		private float m_Value;

		void Awake() {
			Instance = this;
		}

		public float Value{
			get{
				// Reported as a percentage, e.g. an internal 0.456 reads as 46.
				return Mathf.Round(m_Value * 100);
			}

			set{
				SetFillerSizeAsPercentage(value);
			}
		}

		public float TransitoryValue { get; private set; }
		public bool isDone{
			get{
				return m_Value == 1 ? true : false;
			}
		}

		public bool isPaused{
			get{
				// True once the displayed fill has caught up with the target.
				return TransitoryValue == m_Value ? true : false;
			}
		}

		void Start(){
			m_Fill = GetComponent<Image> ();
			// The bar is drawn from empty; a value set before Start (say in another script's Awake)
			// stays the target.
			SetFillerSize (TransitoryValue);
		}
		void Update(){

			//When there is a changes: m_Value != TransitoryValue,
			//the progress bar gradually increments/decrements to m_Value.
			if(TransitoryValue != m_Value){

				float inc = m_Value - TransitoryValue;
				//incrementing the bar
				if(inc > 0){
					// Moves ProgressSpeed fill units per second, clamped so it never passes the
					// target.
					TransitoryValue += ProgressSpeed * Time.deltaTime;
					if(TransitoryValue >= m_Value){
						TransitoryValue = m_Value;
					}
				}
				//decrementing
				else if(inc < 0){
					TransitoryValue -= ProgressSpeed * Time.deltaTime;
					if(TransitoryValue <= m_Value){
						TransitoryValue = m_Value;
					}
				}

				//A Little safe guard against overflow/underflow of the percentage
				if(TransitoryValue >= 1){
					TransitoryValue= 1;
				}
				else if(TransitoryValue < 0){
					TransitoryValue = 0;
				}

				//Set the Fill of the ProgressBar
				SetFillerSize(TransitoryValue);

				//Triggers the OnComplete Callback
				if(TriggerOnComplete && isPaused && isDone){
					OnComplete();
				}
			}
		}

		///Sets the ProgressBar's fill directly
		public void SetFillerSize(float fill){
			if(m_AttachedText){
				m_AttachedText.text = Mathf.RoundToInt(fill*100).ToString() + " %";
			}
			m_Fill.fillAmount = fill;
		}

		///Sets the PogressBar's fill based on percentage value. e.g. 10%
		public void SetFillerSizeAsPercentage(float Percent){
			// Takes a percentage, e.g. 150 clamps to a full bar and -20 to empty.
			m_Value = Percent / 100;

			//A Little safe guard against overflow/underflow of the percentage
			if (m_Value < 0) {
				m_Value = 0;
			} else if (m_Value > 1) {
				m_Value = 1;
			}
		}

		///Triggers the OnComplete Callback
		public void OnComplete(){
			OnCompleteMethods.Invoke();
		}

		//IIncrementable Implementation
		public void IncrementValue(float inc){
			// Steps are in percent, so 25 adds a quarter of the bar.
			m_Value += inc/100;
			if(m_Value > 1){
				m_Value = 1;
			}
		}

		//IDecrementable Implementation
		public void DecrementValue(float dec){
			m_Value -= dec/100;
			if(m_Value < 0){
				m_Value = 0;
			}
		}

		void OnDestroy() {
			Instance = null;
		}

	}

}
