/*
 * Stand-in for n64dll.dll, the native NestLib nesting engine (an outside library that is not here).
 * It exports only the functions the project calls: NestLibEngine and NestLibGeometryConverter
 * (PartsDesignControl/src/Nesting/Infrastructure/NestLib) and CountMaximizerStrategy
 * (NSetFitMaxOnLast, NSetFitClusterFirst, NOptSetNestedLenAsTrialSelectionCriteria, NOptSelectTrialSet).
 * Strings come as UTF-8 (the declarations use the default CharSet), error codes are NestingErrorType's.
 *
 * Plain rule: one rectangular sheet (the last NAddSheetInfo); the parts (each instance) and clusters
 * are laid out unrotated in rows of their bounding boxes from the lower left corner along X, inside
 * the collar, with the clearance between neighbours; a unit that does not fit where the rows have
 * come to is left out, a unit larger than the sheet is reported (NERR_PART_SIZE_BIG, a warning).
 * The geometry of each part or cluster is asked for through the geometry callbacks and read from
 * the NDwg* calls (lines). With the optimizer open, up to its trial count the rows are also tried
 * tallest first and largest first; the trial placing most units, then using the least nested area
 * (or length, NOptSetNestedLenAsTrialSelectionCriteria) by more than the minimum improvement, is kept.
 * Progress: PROGRESS_START_SHEET (sheet name), PROGRESS_PART_NESTED / PROGRESS_PART_NOT_NESTED
 * (part or cluster name), PROGRESS_OPT_STTRIAL / PROGRESS_OPT_ENDTRIAL. The sheet result callback
 * comes once the sheet is laid out; NInqNestedSheet, NInqNestedPartType and NInqNestedInstance
 * (indices from 1) read it. Flags the plain rule has no use for (fit max on last, next generation
 * settings, trial sets) are taken and kept.
 * Build: gcc -shared -fPIC -O2 -o libn64dll.so n64dll.c
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include <sys/stat.h>

/* NestingErrorType */
#define NERR_NORMAL 0
#define NERR_INCORRECT_ARGUMENTS 1
#define NERR_LIB_CANT_OPEN 10
#define NERR_LIB_CANT_MK_TMPDIR 11
#define NERR_CANT_START_SET_CB 12
#define NERR_CANT_SET_CB 13
#define NERR_CANT_END_SET_CB 14
#define NERR_LIB_CANT_CLOSE 15
#define NERR_CANT_INQUIRE_LIB 16
#define NERR_CANT_CONSTRUCT_GEOM 17
#define NERR_MISSING_CB 18
#define NERR_CANT_START_CLUSTER 21
#define NERR_USER_TERMINATED 24
#define NERR_INVALID_CLUSTER 43
#define NERR_CANT_START_ORDER 502
#define NERR_ORDER_CANT_GET_PARTLIST 504
#define NERR_ORDER_CANT_GET_SHEETLIST 507
#define NERR_PART_SIZE_BIG 604
#define NERR_PART_CANT_GET_DWG 609
#define NERR_PART_CLASH_IN_PARTLIST 614
#define NERR_PARTLIST_OVERFLOW 615
#define NERR_PART_MIN_QTY_TOO_SMALL 616
#define NERR_CANT_START_SET_PARTLIST 625
#define NERR_CANT_SET_PARTLIST 626
#define NERR_CANT_END_SET_PARTLIST 627
#define NERR_PART_CLUSTER_EMPTY 629
#define NERR_CANT_ADD_CLUSTER_ELEMENT 644
#define NERR_CANT_END_CLUSTER 645
#define NERR_SHEET_SIZE_SMALL 705
#define NERR_SHEET_UNIFORM_COLLAR_SMALL 716
#define NERR_CANT_SET_SHEETLIST 720
#define NERR_CANT_START_SET_PARAM 1001
#define NERR_CANT_SET_PARAM 1002
#define NERR_CANT_END_SET_PARAM 1003
#define NERR_PART_CLEARANCE_TOO_SMALL 1006
#define NERR_CANT_ENABLE_OPTIMIZER 1030

/* NestErrorMessageType, WhomToInform, ProgressCallBack, ProfileType */
#define NERR_TYPE_WARNING 1
#define NERR_TYPE_FATAL_ERROR 3
#define NERR_INFO_USER 2
#define PROGRESS_PART_NESTED 1
#define PROGRESS_START_SHEET 3
#define PROGRESS_PART_NOT_NESTED 15
#define PROGRESS_OPT_STTRIAL 102
#define PROGRESS_OPT_ENDTRIAL 103
#define NEST_VOID_PROFILE 0

#define MAX_UNITS 4096
#define MAX_PLACED 16384
#define NAME_LEN 256

typedef int (*ErrorCB)(int id, int type, int whom, const char *message);
typedef int (*ProgressCB)(int progress, const char *typeOfProgress);
typedef int (*GeomCB)(const char *name, ErrorCB cb);
typedef int (*SheetResultCB)(int multipleSheets);

typedef struct
{
    char name[NAME_LEN];
    int quantity;
    int isCluster;
    int elements;
    int defined;          /* a part, or a cluster given its info */
    int hasGeometry;
    double minX, minY, maxX, maxY, area;
} Unit;

typedef struct
{
    int unit;
    double x, y;
} Placement;

typedef struct
{
    Placement placed[MAX_PLACED];
    int count;
    double nestedLength, nestedWidth;
} Layout;

static int gOpen, gSettingCallbacks, gSettingParams, gPartList, gPartListDone, gOrderStarted;
static ErrorCB gErrorCB;
static ProgressCB gProgressCB;
static GeomCB gPartGeomCB, gClusterGeomCB;
static SheetResultCB gSheetResultCB;
static double gClearance;
static int gFitMaxOnLast, gFitClusterFirst;
static int gNextGen, gNextGenMultiPart, gNextGenMaxTime;
static int gOptOpen, gOptMaxTrials, gOptMaxTime, gOptNestedLen, gOptTrialSets;
static double gOptMinImprovement;
static volatile int gStop;

static Unit gUnits[MAX_UNITS];
static int gUnitCount;
static int gOpenCluster = -1;

static int gHasSheet;
static char gSheetName[NAME_LEN];
static double gSheetLength, gSheetWidth, gCollar;

static int gGeomUnit = -1, gGeomActive, gProfileActive, gProfileType, gLines;
static double gCross;

static Layout gTrial, gBest;
static int gSheetNested;

static int Report(int code, int type, const char *format, ...)
{
    char message[512];
    va_list args;
    va_start(args, format);
    vsnprintf(message, sizeof message, format, args);
    va_end(args);
    if (gErrorCB)
        gErrorCB(code, type, NERR_INFO_USER, message);
    return code;
}

static void Progress(int progress, const char *text)
{
    if (gProgressCB)
        gProgressCB(progress, text);
}

static void CopyName(char *to, const char *from)
{
    strncpy(to, from ? from : "", NAME_LEN - 1);
    to[NAME_LEN - 1] = 0;
}

static int FindUnit(const char *name)
{
    for (int i = 0; i < gUnitCount; i++)
        if (strcmp(gUnits[i].name, name) == 0)
            return i;
    return -1;
}

/* ---- session and callbacks ---- */

int NOpenNestLib(const char *tempDirectory, int ifCleanTempDir, ErrorCB errorHandler)
{
    struct stat st;
    if (gOpen)
        return NERR_LIB_CANT_OPEN;
    gErrorCB = errorHandler;
    if (!tempDirectory || stat(tempDirectory, &st) != 0 || !S_ISDIR(st.st_mode))
        return Report(NERR_LIB_CANT_MK_TMPDIR, NERR_TYPE_FATAL_ERROR, "Temporary directory %s is not there", tempDirectory ? tempDirectory : "");
    gOpen = 1;
    gSettingCallbacks = gSettingParams = gPartList = gPartListDone = gOrderStarted = 0;
    gProgressCB = NULL;
    gPartGeomCB = gClusterGeomCB = NULL;
    gSheetResultCB = NULL;
    gClearance = 0;
    gFitMaxOnLast = gFitClusterFirst = gNextGen = gNextGenMultiPart = gNextGenMaxTime = 0;
    gOptOpen = 0;
    gStop = 0;
    gUnitCount = 0;
    gOpenCluster = -1;
    gHasSheet = 0;
    gGeomUnit = -1;
    gGeomActive = gProfileActive = 0;
    gBest.count = 0;
    gSheetNested = 0;
    return NERR_NORMAL;
}

int NCloseNestLib(void)
{
    if (!gOpen)
        return NERR_LIB_CANT_CLOSE;
    gOpen = 0;
    gErrorCB = NULL;
    gProgressCB = NULL;
    return NERR_NORMAL;
}

int NStartSettingCallBacks(void)
{
    if (!gOpen || gSettingCallbacks)
        return NERR_CANT_START_SET_CB;
    gSettingCallbacks = 1;
    return NERR_NORMAL;
}

int NSetProgressFunctionCB(ProgressCB cb)
{
    if (!gSettingCallbacks)
        return NERR_CANT_SET_CB;
    gProgressCB = cb;
    return NERR_NORMAL;
}

int NSetNewPartGeomHandleCB(GeomCB cb)
{
    if (!gSettingCallbacks)
        return NERR_CANT_SET_CB;
    gPartGeomCB = cb;
    return NERR_NORMAL;
}

int NSetClusterLeadGeomHandleCB(GeomCB cb)
{
    if (!gSettingCallbacks)
        return NERR_CANT_SET_CB;
    gClusterGeomCB = cb;
    return NERR_NORMAL;
}

int NSetNestedSheetResultCB(SheetResultCB cb)
{
    if (!gSettingCallbacks)
        return NERR_CANT_SET_CB;
    gSheetResultCB = cb;
    return NERR_NORMAL;
}

int NEndSettingCallBacks(void)
{
    if (!gSettingCallbacks)
        return NERR_CANT_END_SET_CB;
    gSettingCallbacks = 0;
    return NERR_NORMAL;
}

/* ---- parameters ---- */

int NStartSetParams(void)
{
    if (!gOpen || gSettingParams)
        return NERR_CANT_START_SET_PARAM;
    gSettingParams = 1;
    return NERR_NORMAL;
}

int NSetClearance(double clearance)
{
    if (!gSettingParams)
        return NERR_CANT_SET_PARAM;
    if (clearance < 0)
        return Report(NERR_PART_CLEARANCE_TOO_SMALL, NERR_TYPE_FATAL_ERROR, "Clearance %g is negative", clearance);
    gClearance = clearance;
    return NERR_NORMAL;
}

int NSetFitMaxOnLast(int ifMaxOnLastSheet)
{
    if (!gSettingParams)
        return NERR_CANT_SET_PARAM;
    gFitMaxOnLast = ifMaxOnLastSheet;
    return NERR_NORMAL;
}

int NSetFitClusterFirst(int ifFitClusterFirst)
{
    if (!gSettingParams)
        return NERR_CANT_SET_PARAM;
    gFitClusterFirst = ifFitClusterFirst;
    return NERR_NORMAL;
}

int NEndSetParam(void)
{
    if (!gSettingParams)
        return NERR_CANT_END_SET_PARAM;
    gSettingParams = 0;
    return NERR_NORMAL;
}

int NSetEnableNextGenAlgorithmSettings(int enable)
{
    if (!gOpen)
        return NERR_CANT_SET_PARAM;
    gNextGen = enable;
    return NERR_NORMAL;
}

int NSetEnableMultiPartNextGenNesting(int enable)
{
    if (!gOpen)
        return NERR_CANT_SET_PARAM;
    gNextGenMultiPart = enable;
    return NERR_NORMAL;
}

int NSetNextGenMultiPartMaxTimeLimit(int seconds)
{
    if (!gOpen)
        return NERR_CANT_SET_PARAM;
    gNextGenMaxTime = seconds;
    return NERR_NORMAL;
}

/* ---- part list and clusters ---- */

int NStartNewPartList(void)
{
    if (!gOpen || gPartList)
        return NERR_CANT_START_SET_PARTLIST;
    gPartList = 1;
    gPartListDone = 0;
    gUnitCount = 0;
    return NERR_NORMAL;
}

static int AddUnit(const char *name, int quantity, int isCluster)
{
    if (!gPartList)
        return NERR_CANT_SET_PARTLIST;
    if (!name || !*name)
        return NERR_INCORRECT_ARGUMENTS;
    if (FindUnit(name) >= 0)
        return Report(NERR_PART_CLASH_IN_PARTLIST, NERR_TYPE_FATAL_ERROR, "Part %s is in the part list twice", name);
    if (gUnitCount == MAX_UNITS)
        return NERR_PARTLIST_OVERFLOW;
    Unit *u = &gUnits[gUnitCount++];
    memset(u, 0, sizeof *u);
    CopyName(u->name, name);
    u->quantity = quantity;
    u->isCluster = isCluster;
    u->defined = !isCluster;
    return NERR_NORMAL;
}

int NAddPartInfo(const char *partName, int minQuantity, int maxQuantity, int ifRectangular,
                 double length, double width, double stepAngle, int grainDirection, int priority,
                 int typeOfFit, int commonTool, int ifMirror)
{
    if (minQuantity < 1 || maxQuantity < minQuantity)
        return NERR_PART_MIN_QTY_TOO_SMALL;
    return AddUnit(partName, maxQuantity, 0);
}

int NStartCluster(const char *clusterName, int clusterType, int ifDisintegrate, int ifCommonPunch, int ifCommonEdge)
{
    if (gOpenCluster >= 0)
        return NERR_CANT_START_CLUSTER;
    int status = AddUnit(clusterName, 1, 1);
    if (status == NERR_NORMAL)
        gOpenCluster = gUnitCount - 1;
    return status;
}

int NAddClusterElement(const char *elementName, int elementType, double xPos, double yPos, double angle)
{
    if (gOpenCluster < 0 || !elementName || !*elementName)
        return NERR_CANT_ADD_CLUSTER_ELEMENT;
    gUnits[gOpenCluster].elements++;
    return NERR_NORMAL;
}

int NEndCluster(void)
{
    if (gOpenCluster < 0)
        return NERR_CANT_END_CLUSTER;
    int empty = gUnits[gOpenCluster].elements == 0;
    const char *name = gUnits[gOpenCluster].name;
    gOpenCluster = -1;
    if (empty)
        return Report(NERR_PART_CLUSTER_EMPTY, NERR_TYPE_FATAL_ERROR, "Cluster %s has no elements", name);
    return NERR_NORMAL;
}

int NAddClusterInfo(const char *clusterName, double stepAngle, int grainDirection, int priority, int typeOfFit, int ifCommonFlame)
{
    int unit = clusterName ? FindUnit(clusterName) : -1;
    if (unit < 0 || !gUnits[unit].isCluster || gOpenCluster == unit)
        return NERR_INVALID_CLUSTER;
    gUnits[unit].defined = 1;
    return NERR_NORMAL;
}

int NEndNewPartList(void)
{
    if (!gPartList || gOpenCluster >= 0)
        return NERR_CANT_END_SET_PARTLIST;
    gPartList = 0;
    gPartListDone = 1;
    return NERR_NORMAL;
}

/* ---- sheet ---- */

int NAddSheetInfo(const char *sheetName, int quantity, int typeOfNesting, int ifRectangular,
                  double length, double width, int ifLocalAreaNest, double localXMin, double localYMin,
                  double localXMax, double localYMax, int startingCorner, int nestingDirection,
                  int grainDirection, int ifUniformCollar, double collar, int ifHolesOverlap, int leadInOutType)
{
    if (!gOpen || !sheetName || !*sheetName || quantity < 1)
        return NERR_CANT_SET_SHEETLIST;
    if (length <= 0 || width <= 0)
        return Report(NERR_SHEET_SIZE_SMALL, NERR_TYPE_FATAL_ERROR, "Sheet %s is %g x %g", sheetName, length, width);
    double c = ifUniformCollar ? collar : 0;
    if (c < 0 || 2 * c >= length || 2 * c >= width)
        return Report(NERR_SHEET_UNIFORM_COLLAR_SMALL, NERR_TYPE_FATAL_ERROR, "Collar %g does not fit sheet %s", collar, sheetName);
    CopyName(gSheetName, sheetName);
    gSheetLength = length;
    gSheetWidth = width;
    gCollar = c;
    gHasSheet = 1;
    return NERR_NORMAL;
}

/* ---- geometry ---- */

static int GeomStart(void)
{
    if (gGeomUnit < 0 || gGeomActive)
        return NERR_CANT_CONSTRUCT_GEOM;
    gGeomActive = 1;
    gLines = 0;
    Unit *u = &gUnits[gGeomUnit];
    u->minX = u->minY = INFINITY;
    u->maxX = u->maxY = -INFINITY;
    u->area = 0;
    return NERR_NORMAL;
}

static int GeomEnd(void)
{
    if (!gGeomActive || gProfileActive)
        return NERR_CANT_CONSTRUCT_GEOM;
    gGeomActive = 0;
    gUnits[gGeomUnit].hasGeometry = gLines > 0;
    return NERR_NORMAL;
}

int NDwgGeomStart(void) { return GeomStart(); }
int NDwgGeomEnd(void) { return GeomEnd(); }
int NDwgClusterGeomStart(void) { return GeomStart(); }
int NDwgClusterGeomEnd(void) { return GeomEnd(); }

int NDwgProfsStart(int ifArrangeProfiles)
{
    return gGeomActive ? NERR_NORMAL : NERR_CANT_CONSTRUCT_GEOM;
}

int NDwgProfsEnd(void)
{
    return gGeomActive && !gProfileActive ? NERR_NORMAL : NERR_CANT_CONSTRUCT_GEOM;
}

int NDwgClosedProfStart(int profileType)
{
    if (!gGeomActive || gProfileActive)
        return NERR_CANT_CONSTRUCT_GEOM;
    gProfileActive = 1;
    gProfileType = profileType;
    gCross = 0;
    return NERR_NORMAL;
}

int NDwgAddLine(double x1, double y1, double x2, double y2)
{
    if (!gProfileActive)
        return NERR_CANT_CONSTRUCT_GEOM;
    Unit *u = &gUnits[gGeomUnit];
    u->minX = fmin(u->minX, fmin(x1, x2));
    u->minY = fmin(u->minY, fmin(y1, y2));
    u->maxX = fmax(u->maxX, fmax(x1, x2));
    u->maxY = fmax(u->maxY, fmax(y1, y2));
    gCross += x1 * y2 - x2 * y1;
    gLines++;
    return NERR_NORMAL;
}

int NDwgClosedProfEnd(void)
{
    if (!gProfileActive)
        return NERR_CANT_CONSTRUCT_GEOM;
    gProfileActive = 0;
    double area = fabs(gCross) / 2;
    gUnits[gGeomUnit].area += gProfileType == NEST_VOID_PROFILE ? -area : area;
    return NERR_NORMAL;
}

/* ---- optimizer ---- */

int NOpenOptimizer(void)
{
    if (!gOpen)
        return NERR_CANT_ENABLE_OPTIMIZER;
    gOptOpen = 1;
    gOptMaxTrials = 1;
    gOptMaxTime = 0;
    gOptMinImprovement = 0;
    gOptNestedLen = 0;
    gOptTrialSets = 0;
    return NERR_NORMAL;
}

int NSetMaxTrials(short maxTrials)
{
    if (!gOptOpen || maxTrials < 1)
        return NERR_CANT_ENABLE_OPTIMIZER;
    gOptMaxTrials = maxTrials;
    return NERR_NORMAL;
}

int NSetMaxTimeLimit(short maxTimeInSecs)
{
    if (!gOptOpen || maxTimeInSecs < 0)
        return NERR_CANT_ENABLE_OPTIMIZER;
    gOptMaxTime = maxTimeInSecs;
    return NERR_NORMAL;
}

int NSetMinImprovementUtil(double minImprovementUtil)
{
    if (!gOptOpen || minImprovementUtil < 0)
        return NERR_CANT_ENABLE_OPTIMIZER;
    gOptMinImprovement = minImprovementUtil;
    return NERR_NORMAL;
}

int NOptSetNestedLenAsTrialSelectionCriteria(int ifNestedLen, int ifUserDefinedLen, double userDefinedLen)
{
    if (!gOptOpen)
        return NERR_CANT_ENABLE_OPTIMIZER;
    gOptNestedLen = ifNestedLen;
    return NERR_NORMAL;
}

int NOptSelectTrialSet(int trialSetId)
{
    if (!gOptOpen)
        return NERR_CANT_ENABLE_OPTIMIZER;
    gOptTrialSets++;
    return NERR_NORMAL;
}

int NCloseOptimizer(void)
{
    if (!gOptOpen)
        return NERR_CANT_ENABLE_OPTIMIZER;
    gOptOpen = 0;
    return NERR_NORMAL;
}

/* ---- nesting ---- */

int NStartNestOrder(void)
{
    if (!gOpen || !gPartListDone)
        return NERR_CANT_START_ORDER;
    gOrderStarted = 1;
    gStop = 0;
    return NERR_NORMAL;
}

int NStopNesting(int stopFlag)
{
    gStop = stopFlag;
    return NERR_NORMAL;
}

static double Width(const Unit *u) { return u->maxX - u->minX; }
static double Height(const Unit *u) { return u->maxY - u->minY; }

static int FitsSheet(const Unit *u)
{
    return Width(u) <= gSheetLength - 2 * gCollar && Height(u) <= gSheetWidth - 2 * gCollar;
}

/* Lays the units out in rows in the given order into gTrial. */
static int LayOut(const int *order, int count)
{
    double x = gCollar, y = gCollar, rowHeight = 0;
    gTrial.count = 0;
    gTrial.nestedLength = gTrial.nestedWidth = 0;
    for (int k = 0; k < count; k++)
    {
        const Unit *u = &gUnits[order[k]];
        if (!u->hasGeometry || !FitsSheet(u))
            continue;
        for (int n = 0; n < u->quantity && gTrial.count < MAX_PLACED; n++)
        {
            if (gStop)
                return NERR_USER_TERMINATED;
            double px = x, py = y, w = Width(u), h = Height(u);
            if (px + w > gSheetLength - gCollar)
            {
                px = gCollar;
                py = y + rowHeight + gClearance;
            }
            if (py + h > gSheetWidth - gCollar)
                continue;
            if (py != y)
            {
                y = py;
                rowHeight = 0;
            }
            Placement *p = &gTrial.placed[gTrial.count++];
            p->unit = order[k];
            p->x = px;
            p->y = py;
            x = px + w + gClearance;
            rowHeight = fmax(rowHeight, h);
            gTrial.nestedLength = fmax(gTrial.nestedLength, px + w);
            gTrial.nestedWidth = fmax(gTrial.nestedWidth, py + h);
        }
    }
    return NERR_NORMAL;
}

static int ByHeight(const void *a, const void *b)
{
    double d = Height(&gUnits[*(const int *)b]) - Height(&gUnits[*(const int *)a]);
    return d > 0 ? 1 : (d < 0 ? -1 : *(const int *)a - *(const int *)b);
}

static int ByArea(const void *a, const void *b)
{
    const Unit *ua = &gUnits[*(const int *)a], *ub = &gUnits[*(const int *)b];
    double d = Width(ub) * Height(ub) - Width(ua) * Height(ua);
    return d > 0 ? 1 : (d < 0 ? -1 : *(const int *)a - *(const int *)b);
}

static double Criterion(const Layout *l)
{
    return gOptNestedLen ? l->nestedLength : l->nestedLength * l->nestedWidth;
}

/* Whether the trial layout beats the best kept so far. */
static int Better(void)
{
    if (gTrial.count != gBest.count)
        return gTrial.count > gBest.count;
    double best = Criterion(&gBest);
    return best > 0 && (best - Criterion(&gTrial)) / best * 100.0 > gOptMinImprovement;
}

int NNestOrder(void)
{
    static int order[MAX_UNITS];
    int count = 0, status;
    if (!gOrderStarted)
        return NERR_CANT_START_ORDER;
    gOrderStarted = 0;
    gBest.count = 0;
    gSheetNested = 0;
    if (gUnitCount == 0)
        return Report(NERR_ORDER_CANT_GET_PARTLIST, NERR_TYPE_FATAL_ERROR, "The part list is empty");
    if (!gHasSheet)
        return Report(NERR_ORDER_CANT_GET_SHEETLIST, NERR_TYPE_FATAL_ERROR, "No sheet to nest on");
    for (int i = 0; i < gUnitCount; i++)
        if (gUnits[i].isCluster ? !gClusterGeomCB : !gPartGeomCB)
            return Report(NERR_MISSING_CB, NERR_TYPE_FATAL_ERROR, "No geometry callback for %s", gUnits[i].name);

    /* The geometry of each part and cluster, clusters first when asked. */
    for (int pass = 0; pass < 2; pass++)
    {
        for (int i = 0; i < gUnitCount; i++)
        {
            Unit *u = &gUnits[i];
            if (!u->defined || (gFitClusterFirst ? u->isCluster != (pass == 0) : pass == 1))
                continue;
            gGeomUnit = i;
            u->hasGeometry = 0;
            status = (u->isCluster ? gClusterGeomCB : gPartGeomCB)(u->name, gErrorCB);
            gGeomActive = gProfileActive = 0;
            gGeomUnit = -1;
            if (status != NERR_NORMAL || !u->hasGeometry)
            {
                Report(NERR_PART_CANT_GET_DWG, NERR_TYPE_WARNING, "No geometry for part %s", u->name);
                u->hasGeometry = 0;
            }
            else if (!FitsSheet(u))
            {
                Report(NERR_PART_SIZE_BIG, NERR_TYPE_WARNING, "Part %s (%g x %g) is larger than sheet %s", u->name, Width(u), Height(u), gSheetName);
            }
            order[count++] = i;
        }
    }

    Progress(PROGRESS_START_SHEET, gSheetName);
    int trials = gOptOpen ? gOptMaxTrials : 1;
    time_t start = time(NULL);
    for (int trial = 0; trial < trials && trial < 3; trial++)
    {
        if (trial > 0 && gOptMaxTime > 0 && difftime(time(NULL), start) >= gOptMaxTime)
            break;
        if (trial == 1)
            qsort(order, count, sizeof order[0], ByHeight);
        else if (trial == 2)
            qsort(order, count, sizeof order[0], ByArea);
        if (gOptOpen)
            Progress(PROGRESS_OPT_STTRIAL, "trial");
        if ((status = LayOut(order, count)) != NERR_NORMAL)
            return status;
        if (trial == 0 || Better())
            gBest = gTrial;
        if (gOptOpen)
            Progress(PROGRESS_OPT_ENDTRIAL, "trial");
    }

    for (int i = 0; i < gUnitCount; i++)
    {
        int placed = 0;
        for (int k = 0; k < gBest.count; k++)
            if (gBest.placed[k].unit == i)
            {
                placed++;
                Progress(PROGRESS_PART_NESTED, gUnits[i].name);
            }
        if (gUnits[i].defined && placed < gUnits[i].quantity)
            Progress(PROGRESS_PART_NOT_NESTED, gUnits[i].name);
    }
    if (gBest.count > 0)
    {
        gSheetNested = 1;
        if (gSheetResultCB)
            gSheetResultCB(1);
    }
    return NERR_NORMAL;
}

/* ---- results ---- */

int NInqNestedSheet(char *sheetName, int *instanceIndex, int *ifRectangular, double *length, double *width,
                    double *collarWidths, double *netSheetArea, int *totalPartsNested, double *totalPartArea,
                    double *totalCutArea, double *nestedLength, double *nestedWidth)
{
    if (!gSheetNested)
        return NERR_CANT_INQUIRE_LIB;
    double partArea = 0, cutArea = 0;
    for (int k = 0; k < gBest.count; k++)
    {
        const Unit *u = &gUnits[gBest.placed[k].unit];
        partArea += u->area;
        cutArea += Width(u) * Height(u);
    }
    CopyName(sheetName, gSheetName);
    *instanceIndex = 1;
    *ifRectangular = 1;
    *length = gSheetLength;
    *width = gSheetWidth;
    *collarWidths = gCollar;
    *netSheetArea = gSheetLength * gSheetWidth;
    *totalPartsNested = gBest.count;
    *totalPartArea = partArea;
    *totalCutArea = cutArea;
    *nestedLength = gBest.nestedLength;
    *nestedWidth = gBest.nestedWidth;
    return NERR_NORMAL;
}

/* The part type at 1-based partTypeIndex among those nested on the sheet, in the order placed. */
static int NestedType(int partTypeIndex, int *instances)
{
    int seen = 0;
    for (int i = 0; i < gUnitCount; i++)
    {
        int n = 0;
        for (int k = 0; k < gBest.count; k++)
            n += gBest.placed[k].unit == i;
        if (n > 0 && ++seen == partTypeIndex)
        {
            *instances = n;
            return i;
        }
    }
    return -1;
}

int NInqNestedPartType(int partTypeIndex, char *partName, int *totalNestedInstances)
{
    int instances = 0;
    int unit = gSheetNested ? NestedType(partTypeIndex, &instances) : -1;
    if (unit < 0)
        return NERR_INCORRECT_ARGUMENTS;
    CopyName(partName, gUnits[unit].name);
    *totalNestedInstances = instances;
    return NERR_NORMAL;
}

int NInqNestedInstance(int partTypeIndex, int instanceIndex, double *xOnSheet, double *yOnSheet,
                       double *xInMatrix, double *yInMatrix, double *partLength, double *partHeight,
                       double *angle, int *ifMirror, int *idNestedPart)
{
    int instances = 0;
    int unit = gSheetNested ? NestedType(partTypeIndex, &instances) : -1;
    if (unit < 0 || instanceIndex < 1 || instanceIndex > instances)
        return NERR_INCORRECT_ARGUMENTS;
    for (int k = 0, n = 0; k < gBest.count; k++)
    {
        const Placement *p = &gBest.placed[k];
        if (p->unit == unit && ++n == instanceIndex)
        {
            const Unit *u = &gUnits[unit];
            *xOnSheet = p->x;
            *yOnSheet = p->y;
            *xInMatrix = p->x - u->minX;
            *yInMatrix = p->y - u->minY;
            *partLength = Width(u);
            *partHeight = Height(u);
            *angle = 0;
            *ifMirror = 0;
            *idNestedPart = k + 1;
            return NERR_NORMAL;
        }
    }
    return NERR_INCORRECT_ARGUMENTS;
}
