/*
 * Describes a task as data: its ID, name, type, loading policy, tag bits, break permission,
 * streamed animation assets and markers. Both enums end in a Number member, which serves as the
 * unset default and as the loop bound for the by-name lookups. ToWrapMode turns a task type into
 * the Unity wrap mode that is used when the task's clips are loaded.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class CharacterTaskDesc {
	public enum LoadingPolicy {
		Auto = 0,			//task was autoloaded on spawn and autoreleased on death.
		Manual, 			//task was manual loaded and manual released.
        ManualAutoRelease,  //task was manual loaded and autoreleased on death.
		Number
	}

	public enum Type {
		Looped = 0,
		Single,
		Special,
		Transit,
		Number
	}
	
	private int m_tag = 0;
	private int m_id = -1;
    private bool m_canBreak = true;
    private LoadingPolicy m_loadingPolicy = LoadingPolicy.Number;
	private string m_name = string.Empty;
	private Type m_type = Type.Number;

    private StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[] m_animations;
	private AnimMarkers m_markers = new AnimMarkers ();

	public StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[] GetAnimations() {
		return m_animations;
	}

	public bool GetCanBreak() {
		return m_canBreak;
	}

	public int GetID() {
		return m_id;
	}

	public LoadingPolicy GetLoadingPolicy() {
		return m_loadingPolicy;
	}

	public static LoadingPolicy GetLoadingPolicyByName(string name) {
		// Matches the exact, case-sensitive member name, so "Manual" matches but "manual" does
		// not; on no match Assert.Throw is called, and Number is returned if that call comes back.
		for(LoadingPolicy lp = LoadingPolicy.Auto; lp < LoadingPolicy.Number; lp++) {
			if(lp.ToString() == name) {
				return lp;
			}
		}
		Assert.Throw("Unknown LoadingPolicy name '" + name + "'!");
		return LoadingPolicy.Number;
	}

	public AnimMarkers GetMarkers() {
		return m_markers;
	}

	public string GetName() {
		return m_name;
	}

	public int GetTag() {
		return m_tag;
	}

	public Type GetTaskType() {
		return m_type;
	}

	public static Type GetTaskTypeByName(string name) {
		// The same exact-name search over Type, from Looped up to but excluding Number.
		for( Type t = Type.Looped; t < Type.Number; t++ ) {
			if(t.ToString() == name) {
				return t;
			}
		}
		Assert.Throw("Unknown CharacterTaskType name '" + name + "'!");
		return Type.Number;
	}

	public void SetAnimations(StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[] value) {
		m_animations = value;
	}

    public void SetCanBreak(bool value) {
        m_canBreak = value;
    }

	public void SetID(int value) {
		m_id = value;
	}

	public void SetLoadingPolicy(LoadingPolicy value) {
		m_loadingPolicy = value;
	}

	public void SetMarkers(AnimMarkers value) {
		m_markers = value;
	}

	public void SetName(string value) {
		m_name = value;
	}

	public void SetTag(int value) {
		m_tag = value;
	}

	/// <summary>
	/// ORs bits into the tag, whereas SetTag replaces it; tag 1 after SetTagFlag(4) is 5.
	/// </summary>
	public void SetTagFlag(int value) {
		m_tag |= value;
	}

	public void SetTaskType(Type value) {
		m_type = value;
	}

	public override string ToString() {
		// Reads m_animations.Length, so the animations must be set before this is called.
		return string.Format("Task name: {0}\nID: {1}\nTask type: {2}\nCanBreak: {3}\nLoadingPolicy: {4}\nTag: {5}\nAnimations count: {6}\n",
			m_name, m_id, m_type, m_canBreak, m_loadingPolicy, m_tag, m_animations.Length);
	}

	public static WrapMode ToWrapMode(Type type) {
		// Only Looped maps to Loop; Single, Transit, Special and any other value clamp forever.
		switch(type) {
		case Type.Looped:
			return WrapMode.Loop;
		case Type.Single:
		case Type.Transit:
			return WrapMode.ClampForever;
		default:
			return WrapMode.ClampForever;
		}
	}
}
