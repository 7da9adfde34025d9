/*
 * Spawns celebratory effects from a scene singleton: a full-screen UI flash and pooled confetti
 * bursts. The static effect methods read instance directly, so Awake or Get must already have run.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyManager : MonoBehaviour 
{
	static PartyManager instance;
		
	#region Prefabs
		
	public FlashScript originalFlash;
	
	public FlashScript originalUIFlash;
	
	public Image uiFlashContainer;

	public ParticleSystem originalConfetti;

	#endregion
	#region Properties
	
	public Vector3 flashOffset;
	
	#endregion
	#region Unity Methods

	void Awake()
	{
		instance = this;
	}

	#endregion
	#region Getters and Setters

	public static PartyManager Get()
	{
		if(instance == null)
    		instance = Object.FindObjectOfType<PartyManager>();
		
		if(instance == null)
		{
			var temp = new GameObject();
			temp.name = "PartyManager"; 
	    	instance = temp.AddComponent<PartyManager>(); 
		}
		
		return instance;
	}
	
	void OnDestroy()
	{
		instance = null;	
	}

	#endregion
	#region Custom Methods

	public static void FlashUI(Color color, float duration = 0.25f)
	{
		instance.uiFlashContainer.gameObject.SetActive(true);
		instance.uiFlashContainer.color = color;
		instance.uiFlashContainer.SendMessage("Unpop");
		instance.uiFlashContainer.GetComponent<AlphaPopper2>().rvDuration = duration;
	}

	public static void Confetti(Vector3 position, float size = 1)
	{
		Confetti(position, Color.white, size);
	}
	
	public static void Confetti(Vector3 position, Color color, float size = 1)
	{
		// Takes an instance from Pool and scales the prefab's own scale by size: a prefab scale of
		// 2 with size 1.5 gives 3. It then offsets the instance by flashOffset and tints its
		// particles.
		var container = Pool.get(instance.originalConfetti.gameObject);
		
		container.transform.localScale = instance.originalConfetti.transform.localScale * size;
		
		container.transform.position = position + instance.flashOffset;
		
		container.GetComponent<ParticleSystem>().startColor = color;
		// Restarts the confetti countdown so the burst returns itself to Pool after the particle
		// duration.
		container.GetComponent<ConfettiScript>().Initialize();

		Dump.me(container);
	}

	#endregion
}
