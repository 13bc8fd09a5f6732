namespace Sniper.Entity
{
    /// <summary>
    /// Класс, содержащий информацию об игроке, участвующем в матче.
    /// </summary>
    public class PlayerInfo
    {
        /// <summary>
        /// Имя игрока
        /// </summary>
        public string Name;
        /// <summary>
        /// Аватар игрока
        /// </summary>
        public UnityEngine.Texture2D Avatar;
        /// <summary>
        /// ID стрелкового оружия игрока
        /// </summary>
        public int WeaponID;
        /// <summary>
        /// Текущий счет игрока
        /// </summary>
        public float CurrentScore;
        /// <summary>
        /// Счет игрока в дополнительном раунде при равном счете
        /// </summary>
        public float DecisiveShot;

        /// <summary>
        /// PlayerInfo constructor.
        /// </summary>
        /// <param name="photonPlayer">Фотон-игрок, который будет ассоциирован с этим объектом.</param>
        /// <param name="isAI">Является ли игрок искусственным интеллектом (или живым игроком).</param>
        /// <param name="weaponID">ID оружия игрока.</param>
        /// <param name="level">Уровень игрока.</param>
        public PlayerInfo(PhotonPlayer photonPlayer, bool isAI, int weaponID, int level)
        {
            AssosiatedPhotonPlayer = photonPlayer;
            WeaponID = weaponID;
            IsAI = isAI;
            Level = level;
        }

        /// <summary>
        /// Фотон-игрок, который ассоциирован с этим объектом.
        /// </summary>
        public PhotonPlayer AssosiatedPhotonPlayer { get; private set; }
        /// <summary>
        /// true - искусственный интеллект, false - живой игрок.
        /// </summary>
        public bool IsAI { get; private set; }
        /// <summary>
        /// Уровень игрока.
        /// </summary>
        public int Level { get; private set; }
    }
}
