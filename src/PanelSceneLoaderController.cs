/*
 * Loader panel that animates a progress bar and two dark substrate layers each frame and reports
 * when each animation ends. Callers set targets through the Task methods. Update then fills the
 * bar toward its target, fades the bar in or out, and raises the substrates toward their target
 * opacities. It fires OnFilledAction, OnProgressbarHidedAction, OnSubstrateLvl1ShowAction or
 * OnSubstrateLvl2ShowAction when the matching animation finishes. The fill, fade and substrate
 * animations use independent flags, so several can run in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelSceneLoaderController : MonoBehaviour {

    public System.Action OnFilledAction;
    public System.Action OnProgressbarHidedAction;
    public System.Action OnSubstrateLvl2ShowAction;
    public System.Action OnSubstrateLvl1ShowAction;

    [SerializeField]
    Image substrateLvl1;
    [SerializeField]
    Image substrateLvl2;
	[SerializeField]
	Image progressbarBack;
	[SerializeField]
	Image progressbarFront;

    enum Task{
        NONE,
        FILL,
    }

    RectTransform hashRectTransform;
	/// <summary>
	/// Target fill; pgCurrentValue climbs toward it at pgFillSpeed per second, so at speed 1 an
	/// empty bar fills completely in one second.
	/// </summary>
	float pgFinalValue= 1;
	float pgCurrentValue;
	float pgFillSpeed= 1;
	/// <summary>
	/// Alpha units per second: at 2.5, a fade from 0 to 1 takes 0.4 seconds.
	/// </summary>
	float pgShowSpeed= 2.5f;
	float subsShowSpeed= 2.5f;

    Task task= Task.NONE;

    bool taskShowProgressBar= false;
    bool taskHideProgressBar= false;
    bool taskSubstrateLvl2Show= false;
    bool taskSubstrateLvl1Show= false;
    float taskSubstrateLvl1ShowValue;

	// Use this for initialization
	void Start () {
        // The bar fades in on start even if no caller asked for it.
        taskShowProgressBar= true;
	}

    // Update is called once per frame
    void Update () {
        if(task== Task.FILL){
            // The value only climbs, so a target below it is passed on the next frame and the
            // value drops to it; for example, 0.5 with target 0.3 becomes 0.3.
            pgCurrentValue+= Time.deltaTime*pgFillSpeed;
            // Once the target is reached, the value is clamped and the fill task ends, so
            // OnFilledAction is raised once per TaskFill.
            if(pgCurrentValue>pgFinalValue){
                pgCurrentValue= pgFinalValue;
                task= Task.NONE;
                if(OnFilledAction!=null)
                    OnFilledAction();
            }
            progressbarFront.fillAmount= pgCurrentValue;
        }
        if(taskShowProgressBar){
            // Alpha is not clamped and can overshoot 1 slightly; the fade stops only when both
            // images reach at least 1.
            progressbarBack.color= new Color(1,1,1,progressbarBack.color.a+pgShowSpeed*Time.deltaTime);
            progressbarFront.color= new Color(1,1,1,progressbarFront.color.a+pgShowSpeed*Time.deltaTime);
            if(progressbarBack.color.a >= 1){
                if(progressbarFront.color.a >= 1){
                    taskShowProgressBar= false;
                }
            }
        }else if(taskHideProgressBar){
            // Hiding runs only when no show is in progress; TaskShowProgressBar and
            // TaskHideProgressBar clear each other's flag.
            progressbarBack.color= new Color(1,1,1,progressbarBack.color.a-pgShowSpeed*Time.deltaTime);
            progressbarFront.color= new Color(1,1,1,progressbarFront.color.a-pgShowSpeed*Time.deltaTime);
            if(progressbarBack.color.a <= 0){
                if(progressbarFront.color.a <= 0){
                    taskHideProgressBar= false;
                    if(OnProgressbarHidedAction!=null)
                        OnProgressbarHidedAction();
                }
            }
        }
        if(taskSubstrateLvl1Show){
            substrateLvl1.color= new Color(0, 0, 0, substrateLvl1.color.a+subsShowSpeed*Time.deltaTime);
            // The first substrate is clamped exactly to its target, for example 0.8 when the
            // loader asked before the panel existed.
            if(substrateLvl1.color.a >= taskSubstrateLvl1ShowValue){
                substrateLvl1.color= new Color(0, 0, 0, taskSubstrateLvl1ShowValue);
                taskSubstrateLvl1Show= false;
                if(OnSubstrateLvl1ShowAction!=null)
                    OnSubstrateLvl1ShowAction();
            }
        }
        if(taskSubstrateLvl2Show){
            substrateLvl2.color= new Color(0, 0, 0, substrateLvl2.color.a+subsShowSpeed*Time.deltaTime);
            // The second substrate always rises toward full black and stops unclamped at the first
            // frame at or above 1.
            if(substrateLvl2.color.a >= 1){
                taskSubstrateLvl2Show= false;
                if(OnSubstrateLvl2ShowAction!=null)
                    OnSubstrateLvl2ShowAction();
            }
        }

	}

    public void TaskFill(float value){
        // Restarts filling from the current value, so repeated calls with rising targets make the
        // bar follow the load progress.
        task= Task.FILL;

        pgFinalValue= value;
    }

    public float GetrProgressbarValue(){
        // Returns the animated value, not the target, so it reads 1 only after a fill to 1
        // completes.
        return pgCurrentValue;
    }

    public void TaskShowProgressBar(){
        taskShowProgressBar= true;
        taskHideProgressBar= false;
    }

    public void TaskHideProgressBar ()
    {
        taskHideProgressBar= true;
        taskShowProgressBar= false;
    }

    //showValue визуально показывает, в какой итоге станет substrateLvl1,
    //т.е. если 0 - substrate прозрачный, если 1 - substrate будет максимальный черный. Это сделано для того, что бы можно было показать воду на теексуре,
    // так же для плавности перехода сцен
    public void TaskSubstrateLvl1Show(float showValue= 1){
        taskSubstrateLvl1ShowValue= showValue;
        taskSubstrateLvl1Show= true;
    }

    public void TaskSubstrateLvl2Show(){
        taskSubstrateLvl2Show= true;
    }

    public RectTransform GetRectTransform()
    {
        return hashRectTransform ?? (hashRectTransform = GetComponent<RectTransform>());
    }
}
