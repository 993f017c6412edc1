/*
 * Joins Unit's shared list but runs none of its startup or per-frame logic.
 */
using UnityEngine;

public class UnitDummy : Unit
{
	public Unit unit;

	void Awake()
	{
		units.Add(this);
	}

	void Start()
	{

	}

	void Update()
	{

	}
}
