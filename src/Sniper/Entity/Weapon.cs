/*
 * Asset describing one weapon: its visuals and sound, aiming behaviour, timing and shop price.
 * Texture paths are built from ID, so ID 3 resolves to "Textures/Weapons/3/gun" and
 * "Textures/Weapons/3/preview", without a file extension.
 */
using Sniper.Menu.CustomUI;
using UnityEngine;

namespace Sniper.Entity
{
	public class Weapon : ScriptableObject
	{
		public string PathToTexture {
			get
			{
				return "Textures/Weapons/" + ID.ToString() + "/gun";
			}
		}

		public string PathToPreviewTexture
		{
			get
			{
				return "Textures/Weapons/" + ID.ToString() + "/preview";
			}
		}

		public enum WeaponClass
		{
			Common,
			Rare,
			Epic,
			Legendary
		}
		[Header("Визуальные и функциональные настройки оружия")]
		public int ID;
		[Tooltip("Название модели оружия.")]
		public string Name;
		[Tooltip("Класс оружия.")]
		public WeaponClass Class;
		public AudioClip ShotSound;
		public Vector2 pivot;
		[Tooltip("Тип прицела")]
		public AimType AimType;
		[Tooltip("Только для оптики. Задает размеры оптического прицела")]
		public float ScopeScale;
		[Tooltip("Только для оптики. Задает приближение оптического прицела")]
		public float CamFieldOfView;

        [Tooltip("Минимальная скорость движения прицела в управляемом состоянии")]
        public float ActiveRotationSpeedMin = 12;
        [Tooltip("Максимальная скорость движения прицела в управляемом состоянии")]
        public float ActiveRotationSpeedMax = 30;
		[Tooltip("Сила вектора помех.")]
		public float InterferenceStrength = 0.1f;
		[Tooltip("Частота смены направления вектора помех.")]
		public int Tortuosity = 2;
		[Tooltip("Расстояние прямого выстрела")]
		public int SightingRange = 50;
		/// <summary>
		/// The empty Header adds blank space in the Inspector before the control section.
		/// </summary>
		[Header("")]
		[Header("Настройка управления оружием")]
		[Tooltip("Время на выстрел")]
		public float ShotTime;
		[Tooltip("Величина приближения(только для оптики) - косметическое значение только для UI")]
		public float Zoom = 4;

		public float Price = 1000;
		public CurrencyType Currency;
		public bool IsInGame;
	}
}
