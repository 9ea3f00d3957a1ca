namespace Quaterex.ProjectM.BattleSimulater
{
    /// <summary>
    /// The field: 6 columns by 3 rows of 2000-unit cells centred on (0, 0). Team 0 holds columns
    /// 3-5 (x > 0) and faces -x; team 1 holds columns 0-2. A team's own grid index counts its
    /// columns from the middle line outwards.
    /// </summary>
    public static class BattleFieldDefine
    {
        public const int GridSize = 2000;
        public const int GridColumns = 6;
        public const int GridRows = 3;
        public static readonly int[] TeamDirections = { -1, 1 };

        public static Vector2D GridToLocation(Vector2D grid)
        {
            return new Vector2D(-5000 + grid.X * GridSize, -2000 + grid.Y * GridSize);
        }

        public static Vector2D TeamGridToFieldGrid(int team, Vector2D teamGrid)
        {
            return new Vector2D(team == 0 ? 3 + teamGrid.X : 2 - teamGrid.X, teamGrid.Y);
        }
    }
}
