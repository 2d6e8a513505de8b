/*
 * Contract for whatever drives a character. It holds aggression and reaction values, a target and
 * a defended cutter, a move point, an FSMHolder and a BehaviourType. It also exposes one method
 * per action: directional and combo attacks, block, strafes, dodges, runs, casts and more.
 * DoAction takes a CharacterStateControllerHuman.Action directly. StateIsDisabled reports whether
 * such an action is disabled, so callers can test an action before issuing it.
 */
using System;
using UnityEngine;

public interface IController
{
	float GetAggression();
	
	float GetReaction();
	
	void SetStatus(CharacterStateController.Status status);
	
	void SetAggression(float aggression);
	
	void SetReaction(float reaction);
	
	Target GetTarget();
	
	/// <summary>
	/// Two overloads let the target be either a character or a cutter; ResetTarget clears the
	/// target.
	/// </summary>
	void SetTarget(Character character);
	
	void SetTarget(Cutter cutter);
	
	void ResetTarget();
	
	Cutter GetDefendedCutter();
	
	void SetDefendedCutter(Cutter cutter);
	
	void SetMovePoint(GameObject point);
	
	void SetMovePoint(GameObject point, bool run);
	
	void SetFSM(FSMHolder fsm);
	
	void SetBehaviourType(BehaviourType type);
	
	bool IsFighter();
	
	bool IsDestructor();
		
	bool IsDefender();
	
	bool IsPlayerFriend();
	
	NavMeshAgent GetNavMeshAgent();
	
	void AttackR();

	void AttackDR();
	
	void AttackUR();
	
	void AttackL();
	
	void AttackDL();
	
	void AttackUL();
	
	void AttackU();
	
	void AttackD();
	
	void Attack1();
	
	void Attack2();
	
	void Attack3();
	
	void AttackCombo1();
	
	void AttackCombo2();
	
	void AttackCombo3();
	
	bool StateIsDisabled(CharacterStateControllerHuman.Action action);
	
	void ConterAttack();
	
	void Block();
	
	void StrafeRight();
	
	void StrafeLeft();
	
	void DodgeRight();
	
	void DodgeLeft();
	
	void Run(float forward);
		
	void Walk(float forward);
	
	void PressTrapButton();
	
	void PressCutterButton();

	void TakeWeapon();
	
	void Win();
	
	void CastHealth();
	
	void CastSpeed();
	
	void Frenzy();
	
	void WarmUp();
	
	void Roar();
	
	void AttackSpecial();
	
	void Eat();
	
	void DoAction(CharacterStateControllerHuman.Action action);
}
