using NorvaLix;

/// <summary>
/// The job ids of the characters whose lead effect comes with a weapon of their own. Each names its
/// NorvaLix.Job value; the ones that NorvaLix.Job doesn't hold (no job of this build) have values
/// below zero, which no job id takes.
/// </summary>
public enum BriterenOrganizedJob2
{
	Satan				= (int)Job.Satan,
	KanzakiWizard		= (int)Job.ToaruKanzaki,
	Saver				= (int)Job.FateSaber,
	Archer				= (int)Job.FateArcher,
	EVA01				= (int)Job.Eva1st,
	EVA00				= (int)Job.Eva0th,
	EVA02				= (int)Job.Eva2nd,
	LancerHaruta		= (int)Job.FateLancer,
	MasouSayaka			= (int)Job.Sayaka,
	MasouKyoko			= (int)Job.Kyouko,
	MasouMami			= (int)Job.Mami,
	Fairy_AquariusLucy	= (int)Job.Lucy,
	MagiAladdin			= (int)Job.MagiAladdin,
	KanzakiWizardHope	= -1,
	Miko				= -2,
	Avarice				= -3,
	Rage				= -4,
	Kyoko_2nd			= -5,
	RizNoNai			= -6,
	HaruNoNai			= -7,
}
