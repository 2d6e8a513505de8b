/*
 * Extension methods that let callers query a task's identity, type, tags and animation markers
 * directly on the task. Each call is forwarded to the task's description or to that description's
 * marker set. GetFromID and GetToID apply to transit tasks and read the source and target IDs from
 * the transit task's description.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CharacterTaskHelper {
	public static List<float> GetBreath(this CharacterTask _this) {
		return _this.GetDesc().GetMarkers().GetBreath();
	}

	public static int GetFromID(this CharacterTaskTransit _this) {
		return _this.GetDesc().GetFromID();
	}

	public static List<float> GetFromTransitPoints(this CharacterTask _this) {
		return _this.GetDesc().GetMarkers().GetFromTransitPoints();
	}

	public static int GetID(this CharacterTask _this) {
		return _this.GetDesc().GetID();
	}

	public static CharacterTaskDesc.LoadingPolicy GetLoadingPolicy(this CharacterTask _this) {
		return _this.GetDesc().GetLoadingPolicy();
	}

	public static float GetMarkerFrame(this CharacterTask _this, string name) {
		return _this.GetDesc().GetMarkers().GetMarkerFrame(name);
	}

	public static float GetMarkerFrame(this CharacterTask _this, string name, float defaultFrame) {
		return _this.GetDesc().GetMarkers().GetMarkerFrame(name, defaultFrame);
	}

	public static bool GetMarkerFrameTry(this CharacterTask _this, string name, out float frame) {
		return _this.GetDesc().GetMarkers().GetMarkerFrameTry(name, out frame);
	}

	public static float GetMarkerFrameTry(this CharacterTask _this, string name) {
		return _this.GetDesc().GetMarkers().GetMarkerFrameTry(name);
	}

	public static int GetMarkerID(this CharacterTask _this, string name) {
		return _this.GetDesc().GetMarkers().GetMarkerID(name);
	}

	public static string GetName(this CharacterTask _this) {
		return _this.GetDesc().GetName();
	}

	public static List<float> GetStartPoints(this CharacterTask _this) {
		return _this.GetDesc().GetMarkers().GetStartPoints();
	}

	public static List<float> GetSteps(this CharacterTask _this) {
		return _this.GetDesc().GetMarkers().GetSteps();
	}

	public static int GetTag(this CharacterTask _this) {
		return _this.GetDesc().GetTag();
	}

	public static CharacterTaskDesc.Type GetTaskType(this CharacterTask _this) {
		return _this.GetDesc().GetTaskType();
	}

	public static int GetToID(this CharacterTaskTransit _this) {
		return _this.GetDesc().GetToID();
	}

	public static List<AnimMarkers.TransitZone> GetTransits(this CharacterTask _this) {
		return _this.GetDesc().GetMarkers().GetTransits();
	}

	/// <summary>
	/// The dispatcher uses this to tell transit tasks from ordinary ones when it chooses the
	/// previous task and the fade time.
	/// </summary>
	public static bool IsTaskTransit(this CharacterTask _this) {
		return _this.GetDesc().GetTaskType() == CharacterTaskDesc.Type.Transit;
	}

	/// <summary>
	/// Takes a mask, and any shared bit counts, so tag 5 with mask 4 gives true.
	/// </summary>
	public static bool HasTag(this CharacterTask _this, int tag) {
		return (_this.GetDesc().GetTag() & tag) != 0;
	}

	/// <summary>
	/// Takes a bit index instead: tag 5 has bits 0 and 2 set, so index 2 gives true and index 1
	/// gives false. CharacterTask.SwitchAnimation passes an animation index here.
	/// </summary>
	public static bool HasTagShift(this CharacterTask _this, int tag) {
		return (_this.GetDesc().GetTag() & (1 << tag)) != 0;
	}
}
