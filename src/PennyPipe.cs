/*
 * Places a pipe's particle emitter on the main menu paper and runs its bubble effect in response
 * to broadcast messages. On paper setup it converts a texture pixel position into paper-local
 * coordinates. When the animation named "PipeArea" finishes its forward pass, a coroutine starts
 * emitting bubbles at a rate that fades to zero. When that animation reverses, the coroutine
 * speeds the particles up before ending. A paper beginning to roll out cancels the effect at once.
 * The shared mViewState field is the signal between message handlers and the coroutine.
 */
using UnityEngine;
using System.Collections;

public class PennyPipe : MonoBehaviour {
 
	public float PipeHeight = 0.25f;
	public float ParticleSystemSpeed = 3.25f;
	public float HideParticleSpeed = 8.0f;
	public float DiminishTime = 2.0f;
	public float DisappearTime = 2.0f;
	public float ParticleEmissionRate = 8.0f;
	public Transform BubbleTx;
	public ParticleSystem Bubbles;
	public int LeftOffsetPx;
	public int TopOffsetPx;
  /// <summary>
  /// Converted to world units with PlayAreaConstants.ShToWorld in PositionBubbles.
  /// </summary>
  public float LeftAddSh; // Added in stage heights
  public float TopAddSh;  // Added in stage heights
	protected MenuComponent.ViewState mViewState;
  
  private GameObject mGo;
  
  /// <summary>
  /// Cached here so IsShowing works even before Start.
  /// </summary>
  protected void Awake() {
    this.mGo = this.gameObject;
  }
	
	protected void Start () {
		// Register messages
		Messenger.Register(typeof(MessageArrayAnimationPingPong), this.gameObject);
    Messenger.Register(typeof(MessagePaperRoll), this.gameObject);
    Messenger.Register(typeof(MessagePaperSetup), this.gameObject);
	}
  
  /// <summary>
  /// Leftover particles are cleared and the state is reset each time the object is enabled.
  /// </summary>
  void OnEnable() {
    this.Bubbles.Clear();
    this.ViewState = MenuComponent.ViewState.NOT_VIEWING;
  }
  
  void OnDisable() {
  }

	public MenuComponent.ViewState ViewState {
		get { return this.mViewState; }
		set { this.mViewState = value; }	
	}
  
  public bool IsShowing {
    get { return this.mGo.activeInHierarchy; }
  }
  
  public bool ShowOrArrive {
    get { return (this.mViewState == MenuComponent.ViewState.VIEWING 
        	   || this.mViewState == MenuComponent.ViewState.ARRIVING); }
  }
  
	/// <summary>
	/// Only the animation named "PipeArea" is handled; any ping-pong state other than
	/// FORWARD_COMPLETE stops the bubbles.
	/// </summary>
	void _ArrayAnimationPingPong(MessageArrayAnimationPingPong msg) {
    AnimatedTextureArray ata = msg.Anim;
    if (ata.name == "PipeArea") {
      if (msg.PingPong == MessageArrayAnimationPingPong.PingPongState.FORWARD_COMPLETE) {
        this.StartBlowingBubbles();
      } else {
        this.StopBlowingBubbles();
			}
		}
	}
	
	/// <summary>
	/// Any paper beginning to roll out clears the bubbles; the sending paper is not checked.
	/// </summary>
	void _PaperRoll(MessagePaperRoll msg) {
		if (msg.State == MessagePaperRoll.BeginEnd.BEGIN_OUT) {
			this.ClearBubbleBlowing();
		}
	}
  
  void _PaperSetup(MessagePaperSetup msg) {
    MainMenuPaper item = msg.Paper as MainMenuPaper;
    if (item != null) {
      this.PositionBubbles(item);
    }
  }
  
  /// <summary>
  /// Uses the same pixel-to-paper mapping as the paper sub-areas, then moves to paper-centered
  /// local coordinates: x grows rightward from -paperX/2, z shrinks downward from +paperY/2, and y
  /// is PipeHeight scaled by the paper's radius.
  /// </summary>
  private void PositionBubbles(MainMenuPaper Parent) {
		float paperX = Parent.PaperX;
		float paperY = Parent.PaperY;
		Texture tex = Parent.IllustrationTex;
    Vector2 scale = Parent.IllustrationScale;
    Vector2 otherScale = new Vector2(1.0f/scale.x, 1.0f/scale.y);
    float paperXArea = paperX * otherScale.x;
    float paperYArea = paperY * otherScale.y;
    float offLeft = (paperX - paperXArea) * 0.5f;
		float offTop = (paperY - paperYArea) * 0.5f;

		int texWidth = tex.width;
		int texHeight = tex.height;
		
		float ratioLeft = (float)this.LeftOffsetPx / (float)texWidth;
		float ratioTop = (float)this.TopOffsetPx / (float)texHeight;
		offLeft += paperXArea * ratioLeft;
		offTop += paperYArea * ratioTop;
		
    this.transform.localPosition = new Vector3(paperX * -0.5f + offLeft + PlayAreaConstants.ShToWorld(this.LeftAddSh),
    											this.PipeHeight * Parent.ScaleRadius, 
    											paperY * 0.5f - offTop - PlayAreaConstants.ShToWorld(this.TopAddSh));
  }
  
  public void StartBlowingBubbles() {
    this.mViewState = MenuComponent.ViewState.VIEWING;
    // Starting the coroutine by name lets it be stopped by name too.
    this.StartCoroutine("UpdatePipe"); 
  }
  
  public void StopBlowingBubbles() {
    this.mViewState = MenuComponent.ViewState.DEPARTING;
    // Only DEPARTING stops new emission here; the coroutine sees the state change and runs its
    // speed-up phase.
    this.Bubbles.emissionRate = 0.0f;
  }

	public void ClearBubbleBlowing() {
    // NOT_VIEWING ends both coroutine loops, so the speed-up phase is skipped.
    this.mViewState = MenuComponent.ViewState.NOT_VIEWING;
    this.Bubbles.emissionRate = 0.0f;
	}
	
  IEnumerator UpdatePipe() {
    AudioMixer.Play("BubblesBlow");
    this.Bubbles.Play();
    this.Bubbles.playbackSpeed = ParticleSystemSpeed;
    this.Bubbles.emissionRate = ParticleEmissionRate;
    float t = 0.0f;
    
    // Emission falls linearly to zero over DiminishTime and then stays at zero; with DiminishTime
    // 2 and rate 8, emission is 6 at t = 0.5.
    while (this.mViewState == MenuComponent.ViewState.VIEWING) {
		t += Time.deltaTime;
      
      float emissionFraction = 1.0f - Mathf.Min(t / DiminishTime, 1.0f);

      
      this.Bubbles.emissionRate = ParticleEmissionRate * emissionFraction;
      
          
      yield return new WaitForEndOfFrame();
    }
      
    t = 0.0f;
    // The loop ends after DisappearTime, but the speed fraction reaches 1 after DiminishTime; it
    // also ends early if the state changes.
    while (t < DisappearTime && this.mViewState == MenuComponent.ViewState.DEPARTING) {
      t += Time.deltaTime;
      float speedupFraction = Mathf.Min(t / DiminishTime, 1.0f);
      this.Bubbles.playbackSpeed = Mathf.Lerp(ParticleSystemSpeed, 
                                              HideParticleSpeed, speedupFraction);
      
      yield return new WaitForEndOfFrame();
    }
    // Leaves the pipe in NOT_VIEWING whichever way the loops ended.
    this.mViewState = MenuComponent.ViewState.NOT_VIEWING;
  }
    
}
