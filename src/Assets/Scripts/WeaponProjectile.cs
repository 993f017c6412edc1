/*
 * On the fire event, spawns the projectile prefab at firePoint's aimed position and rotation,
 * hands it the owning Unit if it has a Projectile component, and plays a launch sound.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class WeaponProjectile : Weapon
{
	public GameObject projectile;
	public string fireProjectileAudio;

	// Use this for initialization
	public override void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	public override void Update()
	{
		base.Update();
	}

	protected override bool OnFire()
	{
		if (!base.OnFire())
			return false;

		if(debug)
			Debug.Log(name + " Fire!");

		if (projectile)
		{
			GameObject go = Instantiate(projectile, firePoint.position, firePoint.rotation) as GameObject;
			Projectile p = go.GetComponent<Projectile>();
			if (p)
				p.Unit = unit;
		}

		MasterAudio.PlaySound3DAndForget(fireProjectileAudio, transform);

		return true;
	}
}
