/*
 * A plain value struct holding three collision flags and one Vector2 result.
 */
using Microsoft.Xna.Framework;

namespace Oozi
{
    public struct ResultatKolizji
    {
        public bool czyBedzieWKolizjiPoPrzesunieciu;
        public bool czyObrysBedzieWKolizjiPoPrzesunieciu;
        public bool czyObecnieJestWKolizji;
        public Vector2 minimalnyWektorWypchniecieObiektuZKolizji;
    }
}
