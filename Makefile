# QuaviNor Audio Recorder: build with the .NET SDK, run under Mono (see README.md).
XUNIT = $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
XVFB ?= xvfb-run -a

install:
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth gcc make pkg-config \
	  libavcodec-dev libavformat-dev libswresample-dev ffmpeg sqlite3 libsqlite3-0
	dotnet restore QuaviNor.slnx
	$(MAKE) build
	# What the installer did on Windows: the common folder, then the program's "Commit<>" step.
	mkdir -p /usr/share/QuaviNor
	xvfb-run -a mono bin/ElleTix.exe "Commit<>"

build:
	$(MAKE) -C stubs
	dotnet build QuaviNor.slnx -nologo -v quiet

# Every test, with HOME and XDG_CONFIG_HOME in a fresh temporary folder.
test: build
	t=$$(mktemp -d) && HOME=$$t XDG_CONFIG_HOME=$$t/.config MONO_IOMAP=all \
	  xvfb-run -a mono $(XUNIT) bin/QuaviNor.Tests.dll -noshadow -parallel none; rc=$$?; rm -rf $$t; exit $$rc

# The program (under Xvfb; XVFB= with a real DISPLAY), beside the licence server stand-in, with
# the stand-ins for Windows' explorer.exe and sndvol32.exe first on PATH.
run: build
	mono bin/LicenceServer.exe 8731 > /dev/null & server=$$!; \
	PATH="$(CURDIR)/stubs:$$PATH" MONO_IOMAP=all $(XVFB) mono bin/ElleTix.exe $(ARGS); rc=$$?; kill $$server; exit $$rc

.PHONY: install build test run
