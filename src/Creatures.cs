/*
 * Builds a name-keyed table of every enemy type and turns its entries into live creatures in the
 * scene. The constructor fills AllCreatures through AddCreature with one CreatureBlueprint per
 * entry: health, a prefab name, either an action list or an action manager, dialogue lines, a
 * description, and sometimes starting effects or an undead flag. GetInstance hands out one shared
 * table, built on the first call. InstantiateByName takes a key and asks that blueprint to Create
 * a CreatureCard for a level. It then spawns the card's prefab with a health bar through
 * MakeCreature and gives the creature copies of the blueprint's starting effects. The health bar
 * prefab is loaded from Resources once and cached in a static field shared by every call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds every enemy definition and is reached through GetInstance, which builds the whole table on
/// first use.
/// </summary>
public class Creatures
{
    /// <summary>
    /// Cached HealthBar prefab filled by getHealthBarPrefab. It is static, so every Creatures
    /// object shares it, and Resources.Load is repeated only while the cache is still null.
    /// </summary>
    private static GameObject healthBar;

    /// <summary>
    /// Blueprint table keyed by each blueprint's name, using the default case-sensitive exact
    /// string comparer. It is public and mutable, so any later Add or Remove changes what GetByName
    /// and InstantiateByName can find.
    /// </summary>
    public Dictionary<string, CreatureBlueprint> AllCreatures;

    /// <summary>
    /// Registers every blueprint in a fixed sequence through AddCreature. Keys must be unique
    /// because Dictionary.Add throws ArgumentException on a repeat. A duplicated name would abort
    /// this constructor, leaving GetInstance's cached instance null.
    /// </summary>
    public Creatures()
    {
        AllCreatures = new Dictionary<string, CreatureBlueprint>();

        // Scratch locals reused by every entry. Each entry assigns fresh values before its
        // AddCreature call. Lists are replaced with new List objects rather than cleared, so
        // blueprints built earlier keep the lists they were given.
        string name;
        string prefab;
        int health;
        List<CreatureAction> actions;
        List<string> dialogue;
        string description;

        // Each block follows one pattern: set name, prefab, health, actions, dialogue and
        // description, then wrap them in a blueprint. The prefab string later becomes a Resources
        // path, so "BlackBug" is loaded as "Prefabs/BlackBug" in MakeCreature.
        name = "马蝇";
        prefab = "BlackBug";
        health = 4;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("刺", CreatureAnimationType.Bump, 1, 3, "Tiny Attack")
        };
        dialogue = new List<string>() { "buzzzzzzzzzzzzzzz" };
        description = "数量足够多的苍蝇能在几分钟内把马变成骨架.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "老鼠";
        prefab = "BrownRat";
        health = 6;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("狂热之咬", CreatureAnimationType.Bump, 2, 4, "Tiny Attack")
        };
        dialogue = new List<string>() { "吱吱!", "唷!" };
        description = "不寻常的大而好斗的老鼠.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "野狗";
        prefab = "BrownDog";
        health = 8;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("咬", CreatureAnimationType.Bump, 3, 5, "Medium Bite"),
            new CreatureChargeUp("咆哮", 1),
        };
        dialogue = new List<string>() { "低吠!" };
        description = "他的吠声只会使他咬得更厉害!";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "小鬼";
        prefab = "KoboldWarrior";
        health = 8;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("长剑斩杀", CreatureAnimationType.Bump, 2, 7, "Medium Sword"),
            new CreatureBlock("畏缩", 6),
        };
        dialogue = new List<string>() { "你绊倒在地牢里了!", "尝一尝我刀刃的冷钢!" };
        description = "有懦弱和虐待倾向的矮小妖精.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "小偷";
        prefab = "Thief1";
        health = 9;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("刀斩", CreatureAnimationType.Bump, 4, 9, "Medium Sword"),
            new CreatureAttack("拳击", CreatureAnimationType.Bump, 1, 5, "Medium Attack")
        };
        dialogue = new List<string>() { "把金子给我!", "要把食物放在桌子上!" };
        description = "没有痛苦的感觉!";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "强盗";
        prefab = "Thief2";
        health = 15;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("刺", CreatureAnimationType.Bump, 5, 10, "Medium Sword"),
            new CreatureAttack("巴掌", CreatureAnimationType.Bump, 3, 8, "Medium Attack")
        };
        dialogue = new List<string>() { "啊哈，那些口袋都塞满了!", "你有一些金子给我吗?" };
        description = "有抱负的地牢企业家.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        // This list is not handed straight to the blueprint. It is wrapped in a
        // NonRandomActionManager, and the blueprint overload taking a manager is used. The archer,
        // tree and dark ghost entries below do the same.
        List<CreatureAction> crowActions = new List<CreatureAction>()
        {
            new CreatureAttack("叫声", CreatureAnimationType.Bump, 2, 5, "Atonal Attack"),
            new CreatureChargeUp("集中", 3)
        };
        name = "乌鸦";
        prefab = "Crow";
        health = 7;
        NonRandomActionManager crowAm = new NonRandomActionManager(crowActions);
        dialogue = new List<string>() { "鸦叫!!" };
        description = "有人说乌鸦象征死亡.";
        AddCreature(new CreatureBlueprint(name, prefab, health, crowAm, dialogue, description));

        name = "豺狼野蛮人";
        prefab = "Gnoll2";
        health = 7;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("爪击", CreatureAnimationType.Bump, 3, 5, "Medium Attack"),
            new CreatureAttack("刀击", CreatureAnimationType.Bump, 4, 8, "Medium Sword")
        };
        dialogue = new List<string>() { "这个味道怎么样 ...", "你看起来很好吃!" };
        description = "邪恶的人形动物.他的部落可能就在附近.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "狼人勇士";
        prefab = "Gnoll3";
        health = 9;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("矛击", CreatureAnimationType.Bump, 3, 8, "Medium Sword"),
            new CreatureAttack("盾击", CreatureAnimationType.Bump, 4, 6, "Medium Bash"),
        };
        dialogue = new List<string>() { "看你自己，今晚月亮已经圆了!", "我的矛想尝尝你的鲜血!" };
        description = "狗头人形动物。他在找麻烦.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        // The card is configured before it goes into TransmuteCardAttack. Every card built in this
        // constructor gets untargeted and consumable set to true before use.
        PlayerCard transformCard = new PlayerCard("Jade Shard", 0, "JadeShard", null, 1);
        transformCard.untargeted = true;
        transformCard.consumable = true;
        transformCard.description = "一块无用的碎玉";
        name = "豺狼萨满";
        prefab = "Gnoll4";
        health = 10;
        actions = new List<CreatureAction>()
        {
            new TransmuteCardAttack("转化", transformCard),
            new CreatureAttack("风袭", CreatureAnimationType.Swirl, 4, 8, "Medium Magic")
        };
        dialogue = new List<string>() { "人类无法与元素力量相匹敌!" };
        description = "狗头施法者.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "狼";
        prefab = "GrayDog";
        health = 8;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("咬", CreatureAnimationType.Bump, 2, 6, "Medium Bite"),
        };
        dialogue = new List<string>() { "阿鲁乌!" };
        description = "一只狼.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "皮吉翁";
        prefab = "Pidgeon";
        health = 9;
        actions = new List<CreatureAction>()
        {
            new CreatureBlock("飞行", 10),
            new CreatureAttack("俯冲", CreatureAnimationType.Bump, 8, 12, "Atonal Attack")
        };
        dialogue = new List<string>() { "酷..." };
        description = "这只小猪伤不重，但肯定很快!";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "石鼠";
        prefab = "GrayRat";
        health = 7;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("咬", CreatureAnimationType.Bump, 2, 4, "Medium Bite"),
        };
        dialogue = new List<string>() { "吱吱!", "唷!" };
        description = "吸收周围矿井元素魔法的老鼠.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "小鬼隐士";
        prefab = "KoboldDruid";
        health = 8;
        // The minion string equals the key of the next entry, "闪现犬". Renaming that entry does not
        // change this string, so the two must be kept identical by hand.
        actions = new List<CreatureAction>()
        {
            new SummonMinion("召唤", "闪现犬"),
        };
        dialogue = new List<string>() { "我的圣所不会被玷污!" };
        description = "一个神奇的、过分保护的爱犬者.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "闪现犬";
        prefab = "BlackDog";
        health = 6;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("咬", CreatureAnimationType.Bump, 2, 6, "Medium Attack"),
            new CreatureDodge("闪烁", "快速地在这个平面和虚幻平面之间来回闪烁."),
        };
        dialogue = new List<string>() { "低吠!" };
        description = "一只聪明的狗，看起来很可疑，好像不是来自这个领域.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        // Built from literals in the call itself. The name, prefab and description locals still
        // hold the previous entry's values and are not passed here; only actions, actionManager
        // and dialogue are fresh.
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("弓箭", CreatureAnimationType.Swirl, 3, 5, "Bow"),
            new CreatureDoNothing("重装", "重装了弓箭"),
        };
        NonRandomActionManager actionManager = new NonRandomActionManager(actions);
        dialogue = new List<string>() { "吃钢吧!" };
        AddCreature(new CreatureBlueprint("小鬼弓箭手", "KoboldArcher", 6, actionManager, dialogue, "爱好射箭的矮妖精"));

        name = "小鬼仆从";
        prefab = "KoboldMinion";
        health = 7;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("斩杀", CreatureAnimationType.Bump, 4, 6, "Medium Sword"),
            new CreatureBlock("畏缩", 7),
        };
        dialogue = new List<string>() { "拜托，来找他们!" };
        description = "长着尖刀的矮妖精";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "岩浆巨魔";
        prefab = "Troll1";
        health = 20;
        actions = new List<CreatureAction>()
        {
            new SummonMinion("召唤", "熔岩蜘蛛"),
            new CreatureAttack("棒击", CreatureAnimationType.Bump, 10, 16, "Big Attack")
        };
        dialogue = new List<string>() { "拉亚拉!" };
        // Blueprints needing extra setup go into a local first, so startingEffects or isUndead can
        // be set before AddCreature stores them.
        CreatureBlueprint bp = new CreatureBlueprint(name, prefab, health, actions, dialogue, "它的粗鲁举止和支配性的倾向阻止它生活在除了最不宜人居住的环境之外的任何地方.");
        // EffectsLib.EffectByName returns an Effect for a name and an int. It sits in the
        // blueprint's list, and each creature spawned later receives the result of copy() on it in
        // InstantiateByName.
        bp.startingEffects.Add(EffectsLib.EffectByName("Enrage", 1));
        AddCreature(bp);

        name = "熔岩蜘蛛";
        prefab = "Spider1";
        health = 2;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("网旋", CreatureAnimationType.Bump, 5, 8, "Medium Magic"),
        };
        dialogue = new List<string>() { "嘶嘶" };
        description = "小心它的网!";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "天使";
        prefab = "Angel";
        health = 16;
        actions = new List<CreatureAction>()
        {
            new CreatureMultiBuff("Bless", CreatureAnimationType.Swirl, new List<CreatureAction>()
            {
                new HealAllCreatures("Heal", 3),
                new EffectAllCreatures("Stronghold", "给每个生物5格挡", "给了每个人格挡!", EffectsLib.EffectByName("Block", 5)),
                new EffectAllCreatures("Rally", "使每个人的力量增强2", "它加强了每个人的力量!", EffectsLib.EffectByName("Strength", 2)),
            }, "给游戏中的所有生物大量的祝福.")
        };
        dialogue = new List<string> { "请放过我!", "我需要你的帮助!" };
        CreatureBlueprint cBp = new CreatureBlueprint(name, prefab, health, actions, dialogue, "来自天堂的天使，被困在地狱里.");
        AddCreature(cBp);

        name = "魔鬼";
        prefab = "Devil";
        health = 8;
        // The SummonMinion names "魔鬼", the key this very entry is registered under, so the
        // creature refers to its own blueprint. The gray minotaur, water droplet and fire droplet
        // entries also summon their own keys.
        CreatureActionManager deAm = new SummonOnceThenRepeatOtherActions(new SummonMinion("同病相怜", "魔鬼"), new CreatureAttack("恶魔拍击", CreatureAnimationType.Bump, 4, 6, "Medium Attack"));
        dialogue = new List<string>() { "死，你这个愚蠢的冒险家!", "我会喜欢这个!" };
        CreatureBlueprint deBp = new CreatureBlueprint(name, prefab, health, deAm, dialogue, "魔鬼，从地狱的深渊里出来.");
        AddCreature(deBp);

        name = "红斗蓬";
        prefab = "RedHood";
        health = 11;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("一阵刀锋", CreatureAnimationType.Bump, 4, 13, "Big Attack"),
        };
        dialogue = new List<string>() { "伙计们!", "向前，男人!" };
        description = "土匪部落首领.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "土匪";
        prefab = "HoodBandit";
        health = 7;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("刺", CreatureAnimationType.Bump, 4, 6, "Medium Sword"),
        };
        dialogue = new List<string>() { "老板，我们接下来要去哪里?" };
        description = "头脑简单的追随者.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "格纳西流氓";
        prefab = "GenasiFighter1";
        health = 5;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("心灵爆裂", CreatureAnimationType.Swirl, 8, 20, "Big Magic"),
            new CreatureAttack("弯刀", CreatureAnimationType.Bump, 5, 7, "Big Sword"),
        };
        dialogue = new List<string>() { "我看透了敌人的心思" };
        description = "一个绿色的船长，这玫瑰上的魔力是一个好东西.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "格纳西暴徒";
        prefab = "GenasiFighter2";
        health = 10;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("弯刀", CreatureAnimationType.Bump, 4, 6, "Medium Sword"),
        };
        dialogue = new List<string>() { "我会毁了你!", "你想要什么?" };
        description = "这个笨蛋会挥剑，但不太会挥剑.";
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, description));

        name = "吸血蝙蝠";
        prefab = "RedBat";
        health = 8;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("吸血之咬", CreatureAnimationType.Bump, 2, 6, "Tiny Attack"),

        };
        dialogue = new List<string>() { "** % * % -- . *" };
        CreatureBlueprint blu = new CreatureBlueprint(name, prefab, health, actions, dialogue, "这些蝙蝠捕食任何能咬上牙齿的东西的生命力.");
        blu.startingEffects.Add(EffectsLib.EffectByName("Vampiric", 1));
        AddCreature(blu);

        // healthCost is set on three cards in this constructor: 2 here, 5 on the cobra's card and
        // 1 on the burn card. The other cards leave it at PlayerCard's default.
        PlayerCard infectedBite = new PlayerCard("Infected Bite", 0, "DiseasedBite", null, 2);
        infectedBite.healthCost = 2;
        infectedBite.untargeted = true;
        infectedBite.consumable = true;
        infectedBite.description = "你能感觉到疾病侵蚀了你的力量";
        name = "黑寡妇";
        prefab = "Spider2";
        health = 8;
        actions = new List<CreatureAction>()
        {
            new TransmuteCardAttack("Infected Bite", infectedBite),
        };
        dialogue = new List<string>() { "嘶嘶" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "被毒咬的致命蜘蛛."));

        name = "法老王";
        prefab = "Pharaoh";
        health = 10;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("猛击", CreatureAnimationType.Bump, 5, 7, "Medium Attack"),
            new CreatureChargeUp("溃烂", 4),
        };
        dialogue = new List<string>() { "跪在你的上帝面前!", "你为什么不跪下?" };
        CreatureBlueprint pha = new CreatureBlueprint(name, prefab, health, actions, dialogue, "图坦卡蒙的尸体.");
        // isUndead is set after construction only on the Pharaoh, Mummy, Ghost, DarkMage,
        // Skeleton, Zombie, DarkGhost, SkeletonWarrior, SkeletonArcher, UndeadMage and
        // UndeadScytheLord entries. Every other blueprint keeps the constructor's value.
        pha.isUndead = true;
        AddCreature(pha);

        name = "木乃伊";
        prefab = "Mummy";
        health = 7;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("猛击", CreatureAnimationType.Bump, 6, 8, "Medium Bash"),
        };
        dialogue = new List<string>() { "拉拉胡尔!" };
        CreatureBlueprint mum = new CreatureBlueprint(name, prefab, health, actions, dialogue, "一个脑袋死去、完全愚蠢的木乃伊.");
        mum.isUndead = true;
        AddCreature(mum);

        PlayerCard poisonBite = new PlayerCard("Poisoned Bite", 0, "BlackHole", null, 0);
        poisonBite.healthCost = 5;
        poisonBite.untargeted = true;
        poisonBite.consumable = true;
        poisonBite.description = "毒蛇咬伤";
        name = "眼镜蛇";
        prefab = "Cobra";
        health = 9;
        actions = new List<CreatureAction>()
        {
            new TransmuteCardAttack("毒牙", poisonBite),
            new CreatureAttack("咬", CreatureAnimationType.Bump, 5, 8, "Medium Bite")
        };
        dialogue = new List<string>() { "晚餐吃什么?", "孩子，在我旁边挤来挤去" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "一种强壮的蛇，以其毒牙而闻名."));

        PlayerCard gooCard = new PlayerCard("Blue Goo", 0, "BlueGooCard", null, 5);
        gooCard.untargeted = true;
        gooCard.consumable = true;
        gooCard.description = "你的手被粘液包住了，花了很大的力气才挣脱出来";
        name = "蓝色软泥";
        prefab = "BlueGoo";
        health = 10;
        actions = new List<CreatureAction>()
        {
            new TransmuteCardAttack("咕咕!", gooCard),
            new CreatureAttack("黏液", CreatureAnimationType.Bump, 8, 12, "Big Attack")
        };
        dialogue = new List<string>() { "啵啵啵啵" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "一大堆蓝色的粘胶，在自己的重量下垂下来."));

        name = "妖怪";
        prefab = "Genie";
        health = 9;
        actions = new List<CreatureAction>()
        {
            new CreatureHealPlayer("赐予希望", 10),
            new CreatureAttack("肆虐", CreatureAnimationType.Bump, 25, 30, "Medium Bash")
        };
        dialogue = new List<string>() { "我会随心所欲地处理你的", "走近点，让我祝福你" };
        CreatureBlueprint gen = new CreatureBlueprint(name, prefab, health, actions, dialogue, "随心所欲地治疗和毁灭的易变的人");
        // Ethereal is added here and to the Ghost and DarkGhost entries, each through its own
        // EffectByName call, so the three blueprints hold separate Effect objects.
        gen.startingEffects.Add(EffectsLib.EffectByName("Ethereal", 1));
        AddCreature(gen);

        name = "褐牛头怪";
        prefab = "BrownMinotaur";
        health = 10;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("冲锋", CreatureAnimationType.Bump, 6, 8, "Medium Attack"),
            new CreatureChargeUp("哼哼", 5),
        };
        dialogue = new List<string>() { "你怎么敢进我的地牢!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "棕色米诺塔龙是强大的孤独者，不像它们的灰色表亲"));

        name = "灰牛头怪";
        prefab = "GrayMinotaur";
        health = 9;
        // The same manager type as the devil's: a self-summon followed by one other action, passed
        // in constructor order.
        CreatureActionManager minotaurAm = new SummonOnceThenRepeatOtherActions(new SummonMinion("呼唤朋友", "灰牛头怪"), new CreatureAttack("冲锋", CreatureAnimationType.Bump, 4, 6, "Medium Attack"));
        dialogue = new List<string>() { "你只要等我的朋友来就行了!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, minotaurAm, dialogue, "灰鹦鹉不是很强壮，但它们的社会本性比补偿性更强"));

        name = "幽灵";
        prefab = "Ghost";
        health = 9;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("困扰", CreatureAnimationType.Bump, 8, 10, "Summon"),
            new CreatureDodge("逃避", "准备躲避玩家，获得闪避")
        };
        dialogue = new List<string>() { "哦，哦，哦，哦..." };
        CreatureBlueprint ert = new CreatureBlueprint(name, prefab, health, actions, dialogue, "这个鬼认为它比实际要恐怖得多");
        ert.isUndead = true;
        ert.startingEffects.Add(EffectsLib.EffectByName("Ethereal", 1));
        AddCreature(ert);

        name = "火焰石魔";
        prefab = "FireGolem";
        health = 15;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("泰坦猛击", CreatureAnimationType.Bump, 10, 15, "Big Attack"),
            new CreatureChargeUp("自燃", 5),
        };
        dialogue = new List<string>() { "烧烧烧", "我多么喜欢火绒的味道" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "来自黑暗王国的火焰巨人"));

        PlayerCard rockPile = new PlayerCard("Rock Pile", 0, "RockPileCard", null, 2);
        rockPile.untargeted = true;
        rockPile.consumable = true;
        rockPile.description = "石头落在你周围，把你压在地上.";
        name = "石魔像";
        prefab = "StoneGolem";
        health = 10;
        actions = new List<CreatureAction>()
        {
            new CreatureBlock("硬化", 20),
            new TransmuteCardAttack("雪崩", rockPile)
        };
        dialogue = new List<string>() { "岩石是我最喜欢的形状", "你看起来像需要一块肥肉" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "最愚蠢的泰坦，只对自我保护感兴趣"));

        name = "亡灵巫师";
        prefab = "DarkMage";
        health = 12;
        actions = new List<CreatureAction>()
        {
            new SummonMinion("召唤", "骷髅"),
        };
        dialogue = new List<string>() { "你永远不会打败我!", "感受格鲁博什的愤怒!", "不死族将获胜!" };
        CreatureBlueprint mag = new CreatureBlueprint(name, prefab, health, actions, dialogue, "被对死亡的权力欲望所吞噬.");
        mag.isUndead = true;
        AddCreature(mag);

        name = "骷髅";
        prefab = "Skeleton";
        health = 6;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("啃", CreatureAnimationType.Bump, 6, 10, "Medium Attack"),
            new CreatureAttack("猛撞", CreatureAnimationType.Bump, 8, 12, "Medium Bash"),
        };
        dialogue = new List<string>() { "*click* *click*", "... 呃呃呃呃呃..." };
        CreatureBlueprint ske = new CreatureBlueprint(name, prefab, health, actions, dialogue, "骨头和黑暗魔法的混合物.");
        ske.isUndead = true;
        AddCreature(ske);

        // Reassigning gooCard changes only what the local points to. The Blue Goo card given to
        // the blue slime's action earlier is not altered by this line or by the flags set below.
        gooCard = new PlayerCard("Green Goo", 0, "GreenGooCard", null, 3);
        gooCard.untargeted = true;
        gooCard.consumable = true;
        gooCard.description = "你的手被粘液包住了，花了很大的力气才挣脱出来";
        name = "绿泥";
        prefab = "GreenGoo";
        health = 10;
        actions = new List<CreatureAction>()
        {
            new TransmuteCardAttack("咕咕!", gooCard),
            new CreatureAttack("黏液", CreatureAnimationType.Bump, 7, 10, "Medium Attack"),
        };
        dialogue = new List<string>() { "施诺夫" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "下水道里一堆看起来很恶心的绿色粘胶."));

        name = "波利萨满";
        prefab = "PollywogShaman";
        health = 8;
        actions = new List<CreatureAction>()
        {
            new CreatureDodge("魔法盾", "召唤魔法盾牌，获得闪避"),
            new CreatureReshufflePlayerDeck("混乱"),
            new CreatureAttack("戳", CreatureAnimationType.Bump, 4, 6, "Medium Attack"),
        };
        dialogue = new List<string>() { "我是永恒者" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "具有奇异力量的神秘生物"));

        name = "波利妈妈";
        prefab = "PollywogMama";
        health = 11;
        actions = new List<CreatureAction>()
        {
            new HealAllCreatures("Heal", 5),
        };
        dialogue = new List<string>() { "不要带走我的孩子!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "过度保护的母亲，能够治愈她的后代"));

        name = "波利战士";
        prefab = "PollywogFighter";
        health = 9;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("碰撞", CreatureAnimationType.Bump, 8, 10, "Medium Sword"),
            new CreatureChargeUp("削尖矛", 2),
        };
        dialogue = new List<string>() { "哈，你要下楼了!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "一个训练有素、但带有讽刺意味的小战士"));

        actions = new List<CreatureAction>()
        {
            new CreatureAttack("猛击", CreatureAnimationType.Bump, 5, 8, "Medium Bash"),
            new CreatureChargeUp("生长", 10)
        };
        NonRandomActionManager treeAm = new NonRandomActionManager(actions);
        name = "动画树";
        prefab = "AnimatedTree";
        health = 16;
        dialogue = new List<string>() { "吠吠!", "我唯一比狗更讨厌的就是你" };
        AddCreature(new CreatureBlueprint(name, prefab, health, treeAm, dialogue, "一棵多节的老树，被邪恶的巫师触动而复仇."));

        // The manager receives two actions after the summon here, where the devil and gray
        // minotaur entries pass only one.
        CreatureActionManager dropletAm = new SummonOnceThenRepeatOtherActions(new SummonMinion("洪水", "水滴"),
            new CreatureDodge("冻结", "转一圈就会变成光滑的水滴，不会受到伤害"),
            new CreatureAttack("水刑", CreatureAnimationType.Bump, 1, 3, "Tiny Attack")
        );
        name = "水滴";
        prefab = "WaterDroplet";
        health = 3;
        dialogue = new List<string>() { "滴滴 ......" };
        AddCreature(new CreatureBlueprint(name, prefab, health, dropletAm, dialogue, "只是一滴水."));

        name = "僵尸";
        prefab = "Zombie";
        health = 11;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("猛撞", CreatureAnimationType.Bump, 9, 11, "Medium Attack"),
            new CreatureHarmSelf("摔倒", 2),
        };
        dialogue = new List<string>() { "呃呃呃呃呃..." };
        CreatureBlueprint zom = new CreatureBlueprint(name, prefab, health, actions, dialogue, "头脑死亡但危险的敌人");
        zom.isUndead = true;
        AddCreature(zom);

        PlayerCard burn = new PlayerCard("Burn", 0, "BurnCard", null, 1);
        burn.untargeted = true;
        burn.consumable = true;
        burn.description = "啊!你手里的东西被烧了!";
        burn.healthCost = 1;
        // A new manager is assigned to dropletAm. The water droplet's manager, already handed to
        // its blueprint, is a separate object and is not replaced.
        dropletAm = new SummonOnceThenRepeatOtherActions(new SummonMinion("蔓延火焰", "火滴"), new TransmuteCardAttack("Burn", burn));
        name = "火滴";
        prefab = "FireDroplet";
        health = 3;
        dialogue = new List<string>() { "哎哟!", "哦，那是热的!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, dropletAm, dialogue, "从地狱深处一滴纯净的火"));

        actions = new List<CreatureAction>()
        {
            new CreatureChargeUp("睡梦", 5),
            new CreatureAttack("分裂灵魂", CreatureAnimationType.Bump, 30, 35, "Big Magic"),
            new CreatureDoNothing("恢复", "Recovers from performing 'Split Soul'"),
        };
        // treeAm is reused for a new manager. The animated tree's manager, passed to its blueprint
        // earlier, is left as it was.
        treeAm = new NonRandomActionManager(actions);
        name = "黑暗幽灵";
        prefab = "DarkGhost";
        health = 10;
        dialogue = new List<string>() { "哦哦哦哦哦哦哦..." };
        // bp is reused from the magma troll entry. Assigning a new blueprint here leaves the
        // troll's registered entry and its Enrage effect unchanged in the table.
        bp = new CreatureBlueprint(name, prefab, health, treeAm, dialogue, "这个鬼认为它实际上很可怕");
        bp.isUndead = true;
        bp.startingEffects.Add(EffectsLib.EffectByName("Ethereal", 1));
        AddCreature(bp);

        // The minion key "Sand Worm" is written in English with a space and matches the entry
        // registered just after this one. The lookup is exact, so the spelling and space must
        // match.
        actions = new List<CreatureAction>()
        {
            new SummonMinion("虫卵", "Sand Worm"),
        };
        name = "女巫";
        prefab = "Witch";
        health = 10;

        dialogue = new List<string>() { "我会抓住你的，我的美人!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "有巫术天赋的老巫婆"));

        name = "Sand Worm";
        prefab = "SandWorm";
        health = 1;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("咬", CreatureAnimationType.Bump, 12, 14, "Atonal Attack"),
            new CreatureDodge("埋葬", "埋在地里，躲闪"),
        };
        dialogue = new List<string>() { "无论如何，生活是没有意义的", "这一切有什么意义" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "来自另一架飞机的沮丧的害虫"));

        // Same pairing as the witch: "Scorpion" is the key of the entry registered right after.
        actions = new List<CreatureAction>()
        {
            new SummonMinion("虫卵", "Scorpion"),
        };
        name = "蓝女巫";
        prefab = "BlueWitch";
        health = 10;

        dialogue = new List<string>() { "我会把你烤成派!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "一个有巫术天赋的蓝色老巫婆。也许她很冷?"));

        name = "Scorpion";
        prefab = "Scorpion";
        health = 1;
        actions = new List<CreatureAction>()
        {
            new CreatureAttack("钳子", CreatureAnimationType.Bump, 12, 14, "Atonal Attack"),
            new CreatureDodge("埋葬", "埋在地里，躲闪"),
        };
        dialogue = new List<string>() { "哦，又是你?", "你能不能别在想杀我了?" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "来自另一架飞机的恼人的害虫"));

        name = "密客";
        prefab = "AnimatedChest";
        health = 12;
        actions = new List<CreatureAction>()
        {
            new CreatureBlock("闭盖", 20),
            new StealGoldAction("销毁黄金", 20),
        };
        dialogue = new List<string>() { "哞哞哞", "给我你的金子!", "给我给我给我!" };
        AddCreature(new CreatureBlueprint(name, prefab, health, actions, dialogue, "变身为宝箱的掠夺性的变身者。它只想毁掉一个可怜的冒险家的财产"));

        actions = new List<CreatureAction>()
        {
            new CreatureDisarmPlayer("解除武装"),
            new CreatureAttack("造成创伤", CreatureAnimationType.Swirl, 10, 15, "Big Magic"),
            new CreatureUnshieldPlayer("武力之手"),
            new HealAllCreatures("活力四射", 5)
        };
        // Its dialogue list is created inside the call. Neither this entry nor the eyeball swarm
        // below uses the dialogue local.
        AddCreature(new CreatureBlueprint("旁观者", "Beholder", 10, actions, new List<string>() { "-.. .. . / -. --- .--", "... ..- ..-. ..-. . .-." }, "具有许多魔力的强烈反常"));

        actions = new List<CreatureAction>()
        {
            new CreatureAttack("学生满贯", CreatureAnimationType.Bump, 5, 7, "Atonal Attack"),
            new CreatureDodge("闪烁", "快速闪烁获得闪避")
        };
        AddCreature(new CreatureBlueprint("眼球群", "EyeballSwarm", 4, actions, new List<string>() { "... ..- ..-. ..-. . .-.?", ".-- .... .- .- .-?" }, "旁观者种族的近亲"));

        actions = new List<CreatureAction>()
        {
            new CreatureAttack("长剑斩杀", CreatureAnimationType.Bump, 2, 8, "Medium Sword"),
            new CreatureAttack("盾击", CreatureAnimationType.Bump, 3, 4, "Medium Bash")
        };
        dialogue = new List<string>() { "*click* *click*", "... 呃呃呃呃呃..." };
        // sBp is reused for the archer next. The warrior's blueprint was already passed to
        // AddCreature, so replacing the local does not remove it.
        CreatureBlueprint sBp = new CreatureBlueprint("骷髅战士", "SkeletonWarrior", 6, actions, dialogue, "骨头和黑暗魔法的混合物.");
        sBp.isUndead = true;
        AddCreature(sBp);

        actions = new List<CreatureAction>()
        {
            new CreatureAttack("穿透箭", CreatureAnimationType.Swirl, 4, 10, "Bow")
        };
        dialogue = new List<string>() { "*click* *click*", "... 呃呃呃呃呃..." };
        sBp = new CreatureBlueprint("骷髅弓箭手", "SkeletonArcher", 3, actions, dialogue, "骨头和黑暗魔法的混合物.");
        sBp.isUndead = true;
        AddCreature(sBp);

        // Both minion keys are registered just above, so they exist by the time any creature of
        // this type is spawned.
        actions = new List<CreatureAction>()
        {
            new SummonMinion("召唤", "骷髅弓箭手"),
            new SummonMinion("召唤", "骷髅战士")
        };
        dialogue = new List<string>() { "你不能再往前了", "一个冒险家，多么古怪" };
        CreatureBlueprint uBp = new CreatureBlueprint("亡灵领主", "UndeadMage", 9, actions, dialogue, "伟大而可怕的地牢领主");
        uBp.isUndead = true;
        AddCreature(uBp);

        actions = new List<CreatureAction>()
        {
            new CreatureAttack("涡片", CreatureAnimationType.Bump, 5, 10, "Big Sword"),
            new CreatureAttack("处决", CreatureAnimationType.Bump, 12, 18, "Big Attack")
        };
        dialogue = new List<string>() { "你想怎么死?" };
        uBp = new CreatureBlueprint("狰狞收割者", "UndeadScytheLord", 12, actions, dialogue, "不死之主的仆人和死亡的预兆");
        uBp.isUndead = true;
        AddCreature(uBp);

        // Uses a three-argument constructor with no actions, dialogue or description. Whatever
        // CreatureBlueprint supplies for those applies to this entry.
        AddCreature(new CreatureBlueprint("Card Crusader", "CardCrusader", 1));
    }

    /// <summary>
    /// Lazily created table shared by all GetInstance callers. The constructor is public, so code
    /// calling new Creatures() directly gets a separate table.
    /// </summary>
    private static Creatures instance = null;

    /// <summary>
    /// The first call runs the whole constructor, allocating every blueprint. Later calls return
    /// that same object. If the constructor throws, instance stays null and the next call tries
    /// again.
    /// </summary>
    public static Creatures GetInstance()
    {
        if (instance == null)
        {
            instance = new Creatures();
        }
        return instance;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException for a key already present, and ArgumentNullException
    /// if the blueprint's name is null.
    /// </summary>
    private void AddCreature(CreatureBlueprint c)
    {
        AllCreatures.Add(c.name, c);
    }

    /// <summary>
    /// Returns null after logging an error when the key is missing, so callers must check the
    /// result. InstantiateByName does not go through here.
    /// </summary>
    public CreatureBlueprint GetByName(string name)
    {
        if (AllCreatures.TryGetValue(name, out CreatureBlueprint cb))
        {
            return cb;
        }

        Debug.LogError("Can't find creature prefab '" + name + "'!");
        return null;
    }

    /// <summary>
    /// Spawns one creature of the named type. Create runs first, then the prefab and health bar are
    /// placed, then the starting effects are added. The creature therefore already has its
    /// GameObject in obj when AddEffect is called.
    /// </summary>
    public CreatureCard InstantiateByName(string name, Vector3 position, int level)
    {
        CreatureCard creature;
        
        // The indexer throws KeyNotFoundException on an unknown name, unlike GetByName, which logs
        // and returns null.
        CreatureBlueprint cb = AllCreatures[name];
        // The blueprint turns the level into a CreatureCard. The card's prefab and maxHealth are
        // what MakeCreature reads next.
        creature = cb.Create(level);
        creature.obj = MakeCreature(creature, position);
        foreach (Effect e in cb.startingEffects)
        {
            // Adds the result of copy() rather than the blueprint's own Effect object, so the
            // entries in startingEffects are never handed to a creature directly.
            creature.AddEffect(e.copy());
        }
        return creature;
    }

    /// <summary>
    /// Instantiates the creature prefab at position, adds a full health bar above it, and returns
    /// the creature's root object with the bar as its child.
    /// </summary>
    private GameObject MakeCreature(CreatureCard creature, Vector3 position)
    {
        // Resources.Load returns null when nothing exists at the path, and Instantiate then
        // throws. The explicit cast throws InvalidCastException if the asset is not a GameObject.
        // Example: prefab "Crow" loads "Prefabs/Crow".
        GameObject g = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/" + creature.prefab), position, Quaternion.identity);
        // The bar spawns 0.27 units above the creature. Example: a creature at (1, 2, 0) gets a
        // bar at (1, 2.27, 0).
        GameObject hb = GameObject.Instantiate(getHealthBarPrefab(), position + new Vector3(0f, 0.27f, 0f), Quaternion.identity);
        // Starts the bar full by passing maxHealth as both the current and the maximum value.
        // GetComponentInChildren also searches hb itself; if no SimpleHealthBar is found, this
        // line throws NullReferenceException.
        hb.GetComponentInChildren<SimpleHealthBar>().UpdateBar(creature.maxHealth, creature.maxHealth);
        // SetParent keeps the world position by default, so the 0.27 offset survives. The bar then
        // moves with the creature and is destroyed along with it.
        hb.transform.SetParent(g.transform);
        return g;
    }

    /// <summary>
    /// Loads the HealthBar prefab on first use and returns the cached reference after that.
    /// </summary>
    private GameObject getHealthBarPrefab()
    {
        // Unity's overloaded == also treats a destroyed object as null. If the load finds nothing,
        // the field stays null and the next call loads again.
        if (healthBar == null)
        {
            healthBar = (GameObject)Resources.Load("Prefabs/HealthBar");
        }
        return healthBar;
    }
}
