/*
 * Drives one team's count label: it slides the label to a centre or top position and can count the
 * shown number up to the stored value. Moves and the animated count are tracked as two separate
 * task and state pairs. OnTaskCompleteEvent fires when either finishes, so listeners call
 * IfTaskCompleted to tell which.
 */
using UnityEngine;
using CALRALIO.Core;

public class TeamCountController : MonoBehaviour
{
	public delegate void TeamCountControllerDelegate (TeamCountController script);
	public TeamCountControllerDelegate OnTaskCompleteEvent;

	public enum Task 
	{
		NONE,
		MOVE_TO_CENTEER,
		MOVE_TO_TOP,
		ADD_POINTS_WITH_ANIMATION,
	}

	public enum TaskState  
	{
		NONE,
		PROCESSING,
		COMPLETED
	}

	public UILabel countLable;

	private Transform hashTransform;
	private GameObject hashGameObject;
	private MoveTo3D hashMoveTo3D;

	private Task moveTask;
	private TaskState moveTaskState;
	private Task pointsTask;
	private TaskState pointsTaskState;

	private int team;
	private int value;
	private CALRALIO_Timer animatedAddValueTimer;

	/*
	 * Unity callback. Initialization of class variables.
	 */
	void Awake()
	{
		// GetMoveTo3D also adds a MoveTo3D component if the object lacks one.
		GetMoveTo3D ().OnMovingStop += ListemerMovingStopEvent;

		// Create Timer:
		animatedAddValueTimer = new CALRALIO_Timer ();
	}

	void Start()
	{
		// Reads team, so SetTeam must be called before Start runs.
		countLable.gradientTop = ObjectReferences.topLeftAnchor.GetPanelHumanoidCount().GetColor (team);
	}

	void Update ()
	{
		if (pointsTask == Task.ADD_POINTS_WITH_ANIMATION && pointsTaskState != TaskState.COMPLETED) {
			if (animatedAddValueTimer.IfReady ()) {
				animatedAddValueTimer.Wait (0.05f);

				int speed = 2; // 2 points per 0.05s.
				// The label text is parsed as the shown number, so it must hold an integer.
				// Example: label 10 and value 15 give 12, then 14, then 16 exceeds 15, so the
				// label shows 15 and the task completes.
				int newNumber = int.Parse (countLable.text) + speed;
				if (newNumber > GetValue ()) {
					countLable.text = value.ToString ();
					pointsTaskState = TaskState.COMPLETED;
					if (OnTaskCompleteEvent != null) {
						OnTaskCompleteEvent.Invoke (this);
					}
				} else {
					countLable.text = newNumber.ToString ();
				}
			}
		}
	}

	public void MoveToCenter()
	{
		moveTask = Task.MOVE_TO_CENTEER;
		moveTaskState = TaskState.PROCESSING;

		// Any team other than 1 uses the second team's position.
		string panelPosition = (team == 1) ? "Team1CountCenterPosition" : "Team2CountCenterPosition";
		Vector3 targetPosition = ObjectReferences.centerAnchor.GetPanelPositionsHolder().GetPosition(panelPosition);
		GetMoveTo3D ().MoveToStart (targetPosition, 5);
	}

	public void MoveToTop()
	{
		moveTask = Task.MOVE_TO_TOP;
		moveTaskState = TaskState.PROCESSING;

		string panelPosition = (team == 1) ? "Team1CountPosition" : "Team2CountPosition";
		Vector3 targetPosition = ObjectReferences.topLeftAnchor.GetPanelPositionsHolder().GetPosition(panelPosition);
		GetMoveTo3D ().MoveToStart (targetPosition, 5);
	}

	public bool IfTaskCompleted(Task task)
	{
		if (task == Task.ADD_POINTS_WITH_ANIMATION) {
			return pointsTask == task && pointsTaskState == TaskState.COMPLETED;
		}
		// Every other task, NONE included, is checked against the move track.
		return moveTask == task && moveTaskState == TaskState.COMPLETED;
	}

	/**
	 * Listeners:
	 */
	private void ListemerMovingStopEvent(MoveTo3D script)
	{
		// Stops while no move task is set are ignored.
		if (moveTask == Task.MOVE_TO_CENTEER) {
			moveTaskState = TaskState.COMPLETED;
			if (OnTaskCompleteEvent != null) {
				OnTaskCompleteEvent.Invoke (this);
			}
		} else if (moveTask == Task.MOVE_TO_TOP) {
			moveTaskState = TaskState.COMPLETED;
			if (OnTaskCompleteEvent != null) {
				OnTaskCompleteEvent.Invoke (this);
			}
		}
	}
		
	public void SetTeam(int value)
	{
		this.team = value;
	}

	public void SetValue(int value)
	{
		this.value = value;
		countLable.text = this.value.ToString ();
	}

	public int GetValue()
	{
		return this.value;
	}

	public void AddValue(int value, bool animated)
	{
		this.value += value;

		// The animated path leaves the label for Update to count up; if the value dropped, the
		// next tick overshoots and snaps to it.
		if (animated == false) {
			countLable.text = this.value.ToString();
		}
		else {
			pointsTask = Task.ADD_POINTS_WITH_ANIMATION;
			pointsTaskState = TaskState.PROCESSING;
		}
	}

	public void ReduceValue(int value = 1)
	{
		this.value -= value;
		countLable.text = this.value.ToString ();
	}

	/*
	 * Getters&Setters:
	 */
	public Transform GetTransform()
	{
		return hashTransform ?? (hashTransform = transform);
	}

	public GameObject GetGameObject()
	{
		return hashGameObject ?? (hashGameObject = gameObject);
	}

	public MoveTo3D GetMoveTo3D ()
	{
		if (hashMoveTo3D == null) hashMoveTo3D = GetTransform().GetComponent <MoveTo3D>();
		if (hashMoveTo3D == null) hashMoveTo3D = GetGameObject().AddComponent <MoveTo3D>();
		return hashMoveTo3D;
	}

	public Task GetTask()
	{
		// Only the move track is returned; the points track is read through IfTaskCompleted.
		return this.moveTask;
	}

	public TaskState GetTaskState()
	{
		return this.moveTaskState;
	}
}
