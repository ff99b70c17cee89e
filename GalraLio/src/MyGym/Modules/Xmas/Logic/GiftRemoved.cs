/*
 * Signal carrying each GiftBox XmasLogic removes on opening a gift.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class GiftRemoved : Signal<GiftBox>{}
}
