using NorvaLix;

/// <summary>
/// The job ids of the characters whose lead effect comes with a weapon of their own. Each names its
/// NorvaLix.Job value; the ones that NorvaLix.Job doesn't hold (no job of this build) have values
/// below zero, which no job id takes.
/// </summary>
public enum BriterenOrganizedJob2
{
	Satan				= Job.Satan,
	KanzakiWizard		= Job.ToaruKanzaki,
	Saver				= Job.FateSaber,
	Archer				= Job.FateArcher,
	EVA01				= Job.Eva1st,
	EVA00				= Job.Eva0th,
	EVA02				= Job.Eva2nd,
	LancerHaruta		= Job.FateLancer,
	MasouSayaka			= Job.Sayaka,
	MasouKyoko			= Job.Kyouko,
	MasouMami			= Job.Mami,
	Fairy_AquariusLucy	= Job.Lucy,
	MagiAladdin			= Job.MagiAladdin,
	KanzakiWizardHope	= -1,
	Miko				= -2,
	Avarice				= -3,
	Rage				= -4,
	Kyoko_2nd			= -5,
	RizNoNai			= -6,
	HaruNoNai			= -7,
}
