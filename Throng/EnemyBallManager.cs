namespace Throng
{
    /// <summary>
    /// 에너미 볼 매니저 클래스
    /// </summary>
    public class EnemyBallManager : ThrongLevelComponent
    {
        /// <summary>
        /// 적 볼 매니저 생성자
        /// </summary>
        public EnemyBallManager() : base()
        {
        }

        /// <summary>
        /// 업데이트 함수
        /// </summary>
        public override void Update()
        {
        }
    }
}
