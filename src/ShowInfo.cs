using UnityEngine;

public class ShowInfo : MonoBehaviour
{
	private UILabel taskInfo;
	// Use this for initialization
	void Awake () {
		// This fixed path must match the scene hierarchy under this object's parent, or Awake
		// fails to find the label.
		taskInfo = transform.parent.FindChild("UICamera/Anchor/Panel - Lowest layer/BotLeft/Button - TaskGuide/guide/info").GetComponent<UILabel>();
	}
	
	
	// Update is called once per frame
	void Update () {
		// Runs every frame. The current step must have an entry in taskList, which has none for
		// Finish.
		taskInfo.text = TaskManager.taskList[(TaskManager.taskStep)(TaskManager.mCurStep)].taskInfo;
	}
}
