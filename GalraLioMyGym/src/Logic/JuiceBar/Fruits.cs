/*
 * Declares six fruit storable types. Each is a StorableType subclass that differs only by the
 * fixed identifier string its Id returns, Fruit_01 through Fruit_06 in declaration order.
 */
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.JuiceBar
{
    public class Apple : StorableType
    {
        public override string Id => "Fruit_01";
    }

    public class Banana : StorableType
    {
        public override string Id => "Fruit_02";
    }

    public class Orange : StorableType
    {
        public override string Id => "Fruit_03";
    }

    public class Coconut : StorableType
    {
        public override string Id => "Fruit_04";
    }

    public class Grapefruit : StorableType
    {
        public override string Id => "Fruit_05";
    }

    public class Pineapple : StorableType
    {
        public override string Id => "Fruit_06";
    }
}
