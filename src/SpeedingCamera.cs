using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Manages handling of cameras for when the player passes a set speed limit.
/// Note - when a single camera gets its hand on a trigger volume it can't loan
/// it to another camera (e.g. to set the speeding ticket camera on when the 
/// red light camera is entered)
/// </summary>
public class SpeedingCamera : MonoBehaviour
{
    float fine;
    float standardFine = 150.0f;    
    public Image FlashPanel;
    public Image SpeedingIcon;
    public Text FineText;
    public Image Currency;
    GameObject fineTxt;

	/// <summary>
	/// The audio source.
	/// </summary>
	public AudioSource AudioSource;

	/// <summary>
	/// The camera flash.
	/// </summary>
	public AudioClip CameraFlash;

    void OnDrawGizmos()
    {
        // Draw arrow along x
        DebugExtension.DrawArrow(transform.position, transform.rotation * (Vector3.forward * 10.0f));

        // Draw cube to represent the trigger area
        DebugExtension.DebugLocalCube(transform, GetComponent<BoxCollider>().size, GetComponent<BoxCollider>().center);
    }

    void Start()
    {
        // The FineText child is found by name under the canvas tagged SpeedingCanvas; a missing
        // tag throws here.
        fineTxt = GameObject.FindGameObjectWithTag("SpeedingCanvas").transform.FindChild("FineText").gameObject;
    }

    void ShowSpeedingIcon()
    {
        SpeedingIcon.color += new Color(0, 0, 0, 1);
        SpeedingIcon.DOFade(0, 2.2f).SetDelay(1.0f).SetEase(Ease.InSine);
    }

    void ShowCurrency()
    {
        Currency.color += new Color(0, 0, 0, 1);
        Currency.DOFade(0, 3.0f).SetDelay(1.0f).SetEase(Ease.InSine);
    }

    void ShowFineText()
    {
        fineTxt.SetActive(true);
        FineText.text = "Fine: " + string.Format("{0:0}", fine);
        FineText.DOFade(0, 6.2f).SetDelay(1.2f).SetEase(Ease.InSine).OnComplete(DisableText);
        FineText.DOColor(Color.red, 0.5f).SetDelay(1.2f);
    }

    void DisableText()
    {
        fineTxt.SetActive(false);
        // Text colour and content are reset so the next fine starts black and then turns red.
        FineText.color = Color.black;
        FineText.text = "Fine: ";
    }

    void OnTriggerEnter(Collider other)
    {
        // This reads GameData.instance before the null check below, so a missing GameData throws
        // here first.
        if (GameData.instance.IsTutorial && GameData.instance.gameState != GameData.GameState.FreeRide)
        {
            return;
        }

        if (GameData.instance != null)
        {
            if (GameData.instance.curBlock == null)
            {
                return;
            }

            if (GameData.instance.GetSpeed() > GameData.instance.curBlock.SpeedLimit)
            {
                if (other.gameObject.tag == "BusTrigger")
                {
                    Vector3 busHeading = other.gameObject.GetComponentInParent<Rigidbody>().velocity;
                    busHeading.y = 0;
                    Vector3 cameraForward = transform.forward;
                    cameraForward.y = 0;
                    busHeading.Normalize();
                    // A positive dot means the bus is moving along the camera's forward axis.
                    // Passing the opposite way, or standing still (zero velocity normalises to
                    // zero), is never fined.
                    float dot = Vector3.Dot(busHeading, cameraForward);

                    if (dot > 0)
                    {
                        // The bus must also be facing the same way as the camera, so reversing
                        // through does not count.
                        if (Vector3.Dot(other.transform.rotation * Vector3.forward, transform.rotation * Vector3.forward) > 0)
                        {
                            BusPlayer bus = other.gameObject.GetComponentInParent<BusPlayer>();                            
                            bus.SetEmotion(Passengers.Emotion.Shocked);

                            FlashPanel.color += new Color(0, 0, 0, 1);
                            FlashPanel.DOFade(0, 1.2f).SetEase(Ease.InSine);

							// Play the standard audio source
							AudioSource.PlayOneShot(CameraFlash, 1.0f);

                            ShowSpeedingIcon();

                            // Fine = speed + 150 - limit, rounded. Example: 72 in a 50 zone gives
                            // 172.
                            fine = Mathf.RoundToInt((GameData.instance.GetSpeed() + standardFine) - GameData.instance.curBlock.SpeedLimit);
                            // The balance is clamped so a fine never drives it below zero.
                            Account.instance.SoftCurrency = Mathf.RoundToInt(Mathf.Clamp(Account.instance.SoftCurrency - fine, 0, Mathf.Infinity));
                            ShowFineText();
                            ShowCurrency();
                        }
                    }
                }
            }
        }
    }
}
